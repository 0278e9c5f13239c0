/*
 * Shows a flag whose State string picks one of the textures in flags. The first Flag to start with
 * a template material builds one material per texture into the static materials array, and every
 * flag reuses that array. OnStateChange parses State and applies the matching material to Canvas.
 * Invoke opens one shared FlagUI for this flag. FlagUI draws the textures as a three-column grid,
 * writes the index of the clicked texture back into State and closes itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Flag : ObjectBehaviour
{
    public Transform CanvasPivot;
    public Renderer Canvas;
    public Material material;

    public Texture[] flags;
    /// <summary>
    /// Shared by all flags. It is built once, from the flags array of whichever flag starts first,
    /// so a later flag's own flags array has no effect.
    /// </summary>
    public static Material[] materials;

    void Start()
    {
        if (materials == null && material != null)
        {
            var mats = new List<Material>();
            foreach (var tex in flags)
            {
                var mat = new Material(material)
                {
                    mainTexture = tex
                };
                mats.Add(mat);
            }
            materials = mats.ToArray();
        }

        // OnEnable runs before Start, when materials may still be null, so the state is applied
        // again here once the materials exist.
        OnStateChange();
    }
    void OnEnable()
    {
        OnStateChange();
    }
    void Update()
    {
        // Turns the canvas only every tenth frame. The angle is Sky.Timer × 4 full turns, so a
        // Timer of 0.25 gives 360 degrees.
        if(CanvasPivot != null && Canvas != null && Time.frameCount % 10 == 0)
        {
            float wind = SkyEngine.Sky.Timer * 4;
            CanvasPivot.rotation = Quaternion.Euler(0, wind * 360, 0);
        }
    }

    public override void OnStateChange()
    {
        if(CanvasPivot != null && Canvas != null && materials != null)
        {
            int state;
            // If the parse fails, state is 0, so an empty or non-numeric State shows the first
            // material.
            int.TryParse(State, out state);
            // An index out of range leaves the current material unchanged.
            if (state >= 0 && state < materials.Length)
                Canvas.sharedMaterial = materials[state];
        }
    }

    public void Invoke()
    {
        // If there is no Player object, the resulting null-reference exception is logged here
        // instead of being thrown.
        try
        {
            var playerObj = GameObject.Find("Player");
            var game = playerObj.GetComponent<GameIO>();

            if (FlagUI == null)
            {
                FlagUI = new FlagUI();
            }

            FlagUI.CurrentFlag = this;
            game.OpenCustomSection(FlagUI);
        }
        catch (Exception ex)
        {
            Debug.Log($"Flag.Invoke: {ex}");
        }
    }

    /// <summary>
    /// One FlagUI serves all flags; each Invoke points its CurrentFlag at the flag that was used.
    /// </summary>
    static FlagUI FlagUI;
}
/// <summary>
/// A modal picker drawn through GameIO's custom section. It closes itself when a texture is picked,
/// when the player clicks outside it, or when no flag is set.
/// </summary>
public class FlagUI : ICustomSection
{
    public Flag CurrentFlag { get; set; }

    Vector2 scrollPos;
    float scrollHeight;

    public void Draw(GameIO game)
    {
        if (CurrentFlag != null)
        {
            // A 300×300 panel centred on the screen.
            var groupRect = new Rect(Screen.width / 2 - 150, Screen.height / 2 - 150, 300, 300);
            var groupHover = UI.Hover(groupRect);
            GUI.BeginGroup(groupRect);
            Forge.FGUI.DrawColor(new Rect(Vector2.zero, groupRect.size), new Color(0, 0, 0, 0.8f), 10);

            int columns = 3;
            float buttonWidth = groupRect.width / columns;
            // Each cell is 100 wide (300 / 3) and about 62.1 high.
            float buttonHeight = buttonWidth * 0.621118f;

            // The content height is the scrollHeight measured on the previous draw, so it is 0 on
            // the very first frame.
            scrollPos = Forge.FGUI.ScrollView(new Rect(0, 10, groupRect.width, 280), scrollPos, new Rect(0, 0, groupRect.width, scrollHeight),
                (Vector2 pos) =>
                {
                    float h = 0;
                    var mats = Flag.materials;
                    bool done = false;
                    // Example with 7 materials: rows 0 and 1 hold indices 0–5, and row 2 draws
                    // index 6. Index 7 sets done and ends the loop, and h becomes 3 × 62.1.
                    for (int row = 0; row < mats.Length && !done; row++)
                    {
                        for (int j = 0; j < columns; j++)
                        {
                            int i = row * columns + j;
                            if (i < mats.Length)
                            {
                                var mat = mats[i];
                                var iconRect = new UnityEngine.Rect(5 + buttonWidth * j, 5 + buttonHeight * row, buttonWidth - 10, buttonHeight - 10);
                                Forge.FGUI.Draw(iconRect, mat.mainTexture);
                                // A click counts only while the pointer is over the panel, so
                                // clicks that fall outside the panel's bounds are ignored.
                                if (UI.Click(iconRect) && groupHover)
                                {
                                    CurrentFlag.State = i.ToString();
                                    game.CloseCustomSection();
                                }
                            }
                            else
                            {
                                done = true;
                                break;
                            }
                        }
                        h += buttonHeight;
                    }
                    scrollHeight = h;
                });

            GUI.EndGroup();

            // escape
            if (UI.Click(Forge.FGUI.ScreenRect) && !UI.Click(groupRect))
            {
                game.CloseCustomSection();
            }
        }
        else
        {
            game.CloseCustomSection();
        }
    }
}
