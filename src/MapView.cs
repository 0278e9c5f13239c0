/*
 * Shows a map's profile in a lazily created window. A colored header holds the thumbnail, an
 * optional selection badge, the title and a Play button. Below it come a darkened stats strip, an
 * owner-editable description and a clickable author name. The layout is rebuilt from a running
 * offset on every Draw call, while the description control keeps edit state between calls.
 */
using Forge;
using System;
using UnityEngine;

public class MapView : IEntityView {
    private Window MainWindow;
    private MenuIO MenuIO;

    public Map Map { get; private set; }

    /// <summary>
    /// Fixed at construction. The size tile shows MapSize divided by 1024, and its tooltip gives
    /// the full byte count.
    /// </summary>
    private readonly StatsValueModel[] Stats;

    private EntityViewsCore.DescriptionControl Description;

    public MapView(Map map, MenuIO menu) {
        Map = map;
        MenuIO = menu;

        Description = new EntityViewsCore.DescriptionControl();

        Stats = new[] {
            new StatsValueModel(UIResources.RatingLight, "Рейтинг", $"{map.Rating}", $"Рейтинг: {map.Rating}"),
            new StatsValueModel(UIResources.ViewsLight, "Просмотры", $"{map.Views}", $"Просмотры: {map.Views}"),
            new StatsValueModel(UIResources.BlocksLight, "Размер", $"{map.MapSize / 1024} кб", $"Размер: {map.MapSize} байт")
        };
    }

    public void Draw(Action Close) {
        // A missing map closes the view instead of drawing it.
        if(Map == null) {
            Close?.Invoke();
            return;
        }

        // Created once, so OnClose keeps the Close delegate from the first call.
        if(MainWindow == null) {
            MainWindow = new Window("Карта", 500, 400, (win) => {
                win.OnClose = Close;
            });
        }

        MainWindow.Draw((win) => {
            float offset = 0;

            Rect headerRect = new Rect(0, offset, win.ContentWidth, 110 + win.Padding);
            offset += 110 + win.Padding;

            Rect statsRect = new Rect(0, offset, win.ContentWidth, 60);
            offset += 60;

            // The content area takes whatever height remains below the 110 + Padding header and
            // the 60 px stats strip.
            Rect contentRect = new Rect(0, offset, win.ContentWidth, win.Height + win.Padding - offset);

            Color mapColor = FGUIColors.Parse(Map.Color, FGUIColors.Orange);

            FGUI.DrawColor(headerRect, mapColor);

            GUI.BeginGroup(headerRect);

            // The 60×60 thumbnail is centered horizontally near the top of the header.
            FGUI.Draw(new Rect(headerRect.width / 2 - 30, 10, 60, 60), Map.GetThumbnail(), 16, 0);

            Texture selectionIcon = Maps.GetSelectionIcon(Map.Selection);

            // The badge is drawn only when the selection maps to an icon. It is a 20×20 white
            // rounded square overlapping the thumbnail's lower right, with the icon inset 2 px.
            if (selectionIcon != null) {
                Rect selectionBackgroundRect = new Rect(headerRect.width / 2 + 20, 60, 20, 20);
                Rect selectionRect = new Rect(selectionBackgroundRect.x + 2, selectionBackgroundRect.y + 2, selectionBackgroundRect.width - 4, selectionBackgroundRect.height - 4);

                FGUI.DrawColor(selectionBackgroundRect, Color.white, 5, 0);
                FGUI.Draw(selectionRect, selectionIcon, Color.white);
            }

            string fullTitle = Helpers.StripTags(Map.Title);

            Rect titleRect = win.Rect(0, 70, win.Width, 30);

            Color shadowColor = new Color(0, 0, 0, 0.4f);

            FGUI.LabelOutline(titleRect, fullTitle, FGUIStyles.LabelMiddleCenter, shadowColor);
            FGUI.Label(titleRect, fullTitle, FGUIStyles.LabelMiddleCenter, FGUIColors.White);

            // Play starts the map offline straight from the profile.
            if (FGUI.Button(new Rect(headerRect.width - 85, headerRect.height - 35, 80, 30), "Играть", ButtonStyle.White)) {
                Maps.PlayOffline(Map);
            }

            GUI.EndGroup();

            FGUI.DrawColor(statsRect, mapColor);
            FGUI.DrawColor(statsRect, shadowColor);

            EntityViewsCore.DrawStats(statsRect, Stats);

            GUI.BeginGroup(contentRect);

            // The bottom 40 px of the content are left free for the author label placed at height
            // − 30.
            Rect textRect = new Rect(0, 0, contentRect.width, contentRect.height - 40);

            // Only the owner can edit. A true result closes the editor, a false result alerts
            // about the text format, and an error alerts with its message.
            Description.Draw(textRect, Map.Description, Map.IsOwned(), () => {
                APIMethods.SetMapDescription(Map, Description.Value, result => {
                    if (result) {
                        Description.IsEditing = false;
                    } else {
                        MenuIO.Alert("Ошибка", "Неверный формат текста");
                    }
                }, err => MenuIO.Alert("Ошибка", err));
            });

            Color labelColor = FGUIColors.Parse("#888");
            Vector2 labelSize = FGUI.CalcSize(GUI.skin.label, Map.OwnerNickname);

            Rect ownerNickRect = new Rect(10, contentRect.height - 30, labelSize.x, 30);

            // Hovering highlights the author name, and clicking fetches that profile
            // asynchronously and navigates to it.
            if (UI.Hover(ownerNickRect)) {
                FGUI.DrawColor(ownerNickRect, FGUIColors.TransparentHover);

                if (UI.Click(ownerNickRect)) {
                    APIMethods.GetUser(Map.Owner, (profile_) => {
                        MenuIO.Nav(new UserView(profile_, MenuIO));
                    }, (error) => MenuIO.Alert("Ошибка получения профиля", error));
                }
            }

            FGUI.Label(ownerNickRect, Map.OwnerNickname, FGUIStyles.LabelMiddleCenter, labelColor);

            GUI.EndGroup();
        });
    }
}
