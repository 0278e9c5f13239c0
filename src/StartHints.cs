/*
 * Runs a first-play tutorial as a fixed sequence of hints shown one at a time in a panel at the
 * top-right of the screen. DrawHintPanel is called on every GUI pass. It starts at the first hint
 * while Settings.Training is on, draws the current hint, and advances once that hint's condition
 * returns true. After the last hint, training is switched off and settings and game data are
 * saved, so the sequence does not restart.
 */
using System.Collections.Generic;
using UnityEngine;
using Forge;
using System;

public class StartHints
{
    public class Hint
    {
        public string Text;
        public Texture Icon;
        public Texture Background;
        /// <summary>
        /// Polled on every draw; when null, a left mouse release advances instead.
        /// </summary>
        public Func<bool> Condition;

        public Hint(string Text, Texture Icon, Texture Background, Func<bool> Condition)
        {
            this.Text = Text;
            this.Icon = Icon;
            // A missing background falls back to white, so the icon always has a backing square
            // drawn behind it.
            this.Background = Background ?? UIResources.White;
            this.Condition = Condition;
        }
    }

    /// <summary>
    /// List order is the tutorial order. Conditions use per-frame key states, so GetKeyDown and
    /// GetKeyUp are true only in the frame the key changes. As a static initializer, this list
    /// reads Prototypes.Blocks[4] when StartHints is first used, so that array must be filled by
    /// then.
    /// </summary>
    public static List<Hint> Hints = new List<Hint>()
    {
        new Hint("Жмите W A S D, чтобы ходить", null, null, () => Input.GetKeyDown(KeyCode.W)),
        new Hint("Жмите Пробел, чтобы прыгнуть", null, null, () => Input.GetKeyDown(KeyCode.Space)),
        new Hint("Жмите Shift + W, чтобы бегать", null, null, () => (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) && Input.GetKeyDown(KeyCode.W)),

        new Hint("Нажмите E, чтобы открыть инвентарь", UIResources.Blocks, UIResources.White, () => Input.GetKeyUp(KeyCode.E)),
        new Hint("Выберите блок", Prototypes.Blocks[4].MainTexture, UIResources.White, () => Input.GetKeyUp(KeyCode.Mouse0)),
        new Hint("Нажмите E, чтобы закрыть инвентарь", UIResources.Blocks, UIResources.White, () => Input.GetKeyUp(KeyCode.E)),

        new Hint("Чтобы поставить блок, нажмите Правую кнопку", UIResources.BlockShape0, UIResources.Orange, () => Input.GetKeyUp(KeyCode.Mouse1)),
        new Hint("Чтобы сломать блок, удерживайте Левую кнопку", UIResources.BlockShape0, UIResources.Orange, () => Input.GetKeyUp(KeyCode.Mouse0)),

        new Hint("Нажмите M, чтобы выйти в меню", UIResources.On, UIResources.White, () => Input.GetKeyUp(KeyCode.M)),
        new Hint("Нажмите, чтобы сохранить карту", UIResources.Save, UIResources.Green, () => Input.anyKey),
        new Hint("Нажмите P, чтобы сделать скриншот", UIResources.Thumbnail, UIResources.Green, () => Input.anyKey),
    };

    /// <summary>
    /// Null both before the tutorial starts and after it ends; Settings.Training tells the two
    /// cases apart.
    /// </summary>
    static Hint CurrentHint = null;
    public static void DrawHintPanel()
    {
        void NextHint()
        {
            // The position is found by reference in the list. For the last of the 11 hints, index
            // 10 plus one equals Count, so the tutorial finishes.
            int index = Hints.IndexOf(CurrentHint);
            if (index + 1 < Hints.Count)
            {
                CurrentHint = Hints[index + 1];
            }
            else
            {
                FinishHints();
            }
        }

        void FinishHints()
        {
            CurrentHint = null;
            // Turning training off before saving stops the next draw from restarting at the first
            // hint.
            Settings.Training = false;
            Settings.Save();
            GameData.Save(); // сохраняем данные игрока
        }

        if (CurrentHint == null && Settings.Training)
        {
            CurrentHint = Hints[0];
        }

        if (CurrentHint != null)
        {
            // A 380 by 40 panel sits 5 pixels from the top and right edges. A rect 1 pixel larger
            // on each side is drawn first in green, which forms a border.
            var rect = new Rect(Screen.width - 385, 5, 380, 40);

            UI.Draw(new Rect(rect.x - 1, rect.y - 1, rect.width + 2, rect.height + 2), UIResources.Green);
            UI.Draw(rect, UIResources.White);

            if (CurrentHint.Icon != null)
            {
                // With an icon, a 40-pixel square holds the background and a 30-pixel icon inset
                // by 5. The text then starts 45 pixels in, with a width of 330.
                UI.Draw(new Rect(rect.x, rect.y, rect.height, rect.height), CurrentHint.Background);
                UI.Draw(new Rect(rect.x + 5, rect.y + 5, rect.height - 10, rect.height - 10), CurrentHint.Icon);
                GUI.Label(new Rect(rect.x + rect.height + 5, rect.y, rect.width - (rect.height + 10), rect.height), CurrentHint.Text, "MiddleLeftText");
            }
            else
            {
                // Without an icon, the text takes the panel width less 5 pixels on each side.
                GUI.Label(new Rect(rect.x + 5, rect.y, rect.width - 10, rect.height), CurrentHint.Text, "MiddleLeftText");
            }

            if (CurrentHint.Condition != null)
            {
                if (CurrentHint.Condition.Invoke()) NextHint();
            }
            else
            {
                if (Input.GetKeyUp(KeyCode.Mouse0))
                {
                    NextHint();
                }
            }
        }
    }
}
