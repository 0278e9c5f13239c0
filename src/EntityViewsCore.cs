/*
 * Provides shared pieces for entity profile windows. StatsValueModel describes one stat tile,
 * DrawStats lays tiles out centered in a strip, and DescriptionControl shows or edits a text block
 * for its owner. Callers keep a DescriptionControl across frames and clear IsEditing themselves
 * after a successful save.
 */
using Forge;
using UnityEngine;

/// <summary>
/// One stat tile, holding an icon with its own tooltip and a short text with a longer tooltip.
/// </summary>
public struct StatsValueModel
{
    public DynamicResource<Texture> icon;
    public string iconTooltip;
    public string text;
    public string tooltip;

    public StatsValueModel(DynamicResource<Texture> icon, string iconTooltip, string text, string tooltip)
    {
        this.icon = icon;
        this.iconTooltip = iconTooltip;
        this.text = text;
        this.tooltip = tooltip;
    }
}
public class EntityViewsCore {
    public class DescriptionControl {
        private const int MaxLength = 1024; 
        
        /// <summary>
        /// The edit buffer, reset to the original text each time the edit toggle is pressed.
        /// </summary>
        public string Value { get; set; }

        public bool IsEditing { get; set; }

        public void Draw(Rect rect, string text, bool isOwned, System.Action onSave) {
            // The box is inset by 5 px on every side, and the text area leaves 35 px on the right
            // for the 30 px buttons.
            Rect boxRect = new Rect(rect.x + 5, rect.y + 5, rect.width - 10, rect.height - 10);

            GUI.BeginGroup(boxRect);

            Rect textRect = new Rect(0, 0, boxRect.width - 35, boxRect.height);

            string finalText = !string.IsNullOrEmpty(text) ? Helpers.StripTags(text) : "Нет описания";
            // Literal backslash-n sequences stored in the text are turned into real line breaks
            // for display.
            finalText = finalText.Replace("\\n", "\n");

            if (!IsEditing) {
                GUI.Label(textRect, finalText);
            } else {
                // The buffer is re-stripped and unescaped on every pass before the text area,
                // which caps input at 1024 characters.
                Value = Helpers.StripTags(Value ?? "");
                Value = Value.Replace("\\n", "\n");
                Value = GUI.TextArea(textRect, Value, MaxLength);
            }

            if(isOwned) {
                if (FGUI.Button(new Rect(boxRect.width - 30, 0, 30, 30), IsEditing ? UIResources.CloseDark : UIResources.EditDark, ButtonStyle.SlimWhite)) {
                    IsEditing = !IsEditing;
                    // Pressing the toggle either way restores the buffer to the stored text, so
                    // cancelling discards edits.
                    Value = text;
                }

                if (IsEditing) {
                    // The confirm button exists only while editing. It invokes onSave but does not
                    // leave edit mode itself.
                    if (FGUI.Button(new Rect(boxRect.width - 30, 35, 30, 30), UIResources.On, ButtonStyle.SlimWhite)) {
                        onSave?.Invoke();
                    }
                }
            }
            

            GUI.EndGroup();
        }
    }

    public static void DrawStats(Rect mainRect, StatsValueModel[] stats) {
        if(stats.Length == 0) {
            return;
        }

        Vector2 center = mainRect.center;

        float padding = 10;
        // Tiles are 1.5 times as wide as they are tall and centered as a group. For a 60-tall
        // strip with 2 stats, height is 50, the slot is 75 and the group is 150. Tile i starts at
        // center − 75 + 5 + 75·i and is 65 wide.
        float height = mainRect.height - padding;
        float width = height * 1.5f;
        float groupWidth = (width) * stats.Length;

        for (int i = 0; i < stats.Length; i++) {
            StatsValueModel stat = stats[i];

            float x = center.x - groupWidth / 2 + padding / 2 + (width) * i;
            float y = center.y - height / 2;

            Rect rect = new Rect(x, y, width - padding, height);
            // The icon takes the top two-thirds of the tile and the text the bottom third. The
            // 20×20 image is centered in the icon area.
            Rect iconRect = new Rect(rect.x, rect.y, rect.width, rect.height * 0.6666666f);
            Rect textRect = new Rect(rect.x, rect.y + iconRect.height, rect.width, rect.height - iconRect.height);
            Rect iconImageRect = new Rect(iconRect.center.x - padding, iconRect.center.y - padding, padding * 2, padding * 2);

            FGUI.DrawColor(rect, Color.white, 8, 1);
            FGUI.Draw(iconImageRect, stat.icon);
            FGUI.Label(textRect, stat.text, FGUIStyles.LabelSmallMiddleCenter, Color.white);
            FGUI.Tooltip(iconRect, stat.iconTooltip, TooltipSide.Top);
            FGUI.Tooltip(textRect, stat.tooltip);
        }
    }
}
