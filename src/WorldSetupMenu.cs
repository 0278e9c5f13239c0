/*
 * Shows the world-creation screen: a scrollable window of selectable options that write straight
 * into GameIO.World, beside a panel that draws a map preview, edits the seed and creates the
 * world. Draw builds the window, its preview renderer and the landscape list on the first call. It
 * then dims the screen and hands HandleWindow to the window on each GUI event. Any option change
 * sets IsPreviewNeeded, which the panel reads to show its preview button and clears after
 * rebuilding the preview. The panel holds the seed as text and parses it into Seed through
 * ApplySeed.
 */
using GeoEngine;
using UnityEngine;
using static Forge.FGUI;

public class WorldSetupMenu
{
    Forge.Window MainWindow;
    Vector2 ScrollPos;
    /// <summary>
    /// Content height measured at the end of DrawContent and read by the following ScrollView call.
    /// </summary>
    float ScrollHeight;
    public bool IsPreviewNeeded { get; set; }
    
    LandscapeType[] LandscapeTypes;

    MapPreview MapPreviewRenderer;
    public int Seed { get; set; }

    readonly GameIO GameIO;
    public WorldSetupMenu(GameIO GameIO)
    {
        this.GameIO = GameIO;
    }
    public void Draw()
    {
        // Runs on the first call only. The preview renderer is created before the window because
        // the side menu item refers to it. Its constructor already generates a seed, which
        // ApplySeed round-trips through Parse before the first preview is requested.
        if (MainWindow == null)
        {
            MapPreviewRenderer = new MapPreview(this);
            MapPreviewRenderer.ApplySeed(Seed.ToString());
            MapPreviewRenderer.ApplyPreview();
            MainWindow = new Forge.Window("Создание мира", 350, 400)
            {
                SideMenuItems = new Forge.MenuItem[] {
                    new Forge.MenuItem()
                    {
                        CustomRenderer = MapPreviewRenderer,
                    }
                }
            };
        }
        if (LandscapeTypes == null)
        {
            // The ids run 0, 1, 3, 4, 2 against array order. Buttons are drawn in array order,
            // while selection compares and stores the id, not the index.
            LandscapeTypes = new LandscapeType[] {
                new LandscapeType(0, "Горы", UIResources.WorldType0),
                new LandscapeType(1, "Равнины", UIResources.WorldType1),
                new LandscapeType(3, "Океан", UIResources.WorldType3),
                new LandscapeType(4, "Скалы", UIResources.WorldType4),
                new LandscapeType(2, "Плоскость", UIResources.WorldType2),
            };
        }
        // Darkens the whole screen with 40% black before the window is drawn over it.
        DrawColor(ScreenRect, new Color(0f, 0f, 0f, .4f));

        MainWindow.Draw(HandleWindow);
    }

    void HandleWindow(Forge.Window win)
    {
        float Offset = 0;

        // Reassigned on every event; closing the window returns to the menu scene through GameIO.
        win.OnClose = GameIO.LoadMenuScene;

        Rect rect = new Rect(0, 0, win.ContentWidth, win.Height + win.Padding);

        // Draws a left-aligned label at the current Offset. Passing false leaves Offset unchanged,
        // so the controls that follow share the label's row.
        void Label(string text, bool useOffset = true)
        {
            GUI.Label(win.Rect(0, Offset, 200, 30), text, FGUIStyles.LabelMiddleLeft);
            if (useOffset) Offset += 30;
        }

        void DrawContent(Vector2 pos)
        {
            // Resets the captured Offset so each run of DrawContent lays out rows from the top,
            // however often it is invoked.
            Offset = 0;
            Label("");

            // The five landscape types split the full width into equal square cells; the row then
            // advances by one cell plus 5 px.
            float cellSize = win.Width / LandscapeTypes.Length;
            for (int i = 0; i < LandscapeTypes.Length; i++)
            {
                LandscapeType LandType = LandscapeTypes[i];
                var btnRect = win.Rect(i * cellSize, Offset, cellSize, cellSize);
                if (UI.SelectableButton(btnRect, LandType.icon, LandType.id == GameIO.World.LandscapeType))
                {
                    GameIO.World.LandscapeType = LandType.id;
                    IsPreviewNeeded = true;
                }
                Tooltip(btnRect, LandType.title, TooltipSide.Top);
            }
            Offset += cellSize + 5;
            Label("");

            Texture[] surfaceTypeIcons = new Texture[] { UIResources.SurfaceType0, UIResources.SurfaceType1, UIResources.SurfaceType2 };
            string[] surfaceTitles = new string[] { "Трава", "Песок", "Снег" };
            // Dividing by three icons plus two gives the same cell size as the five landscape
            // cells, so the surface buttons fill the left three fifths of the row. The stored
            // surface type is the button index.
            cellSize = win.Width / (surfaceTypeIcons.Length + 2);
            for (int i = 0; i < surfaceTypeIcons.Length; i++)
            {
                var btnRect = win.Rect(i * cellSize, Offset, cellSize, cellSize);
                if (UI.SelectableButton(btnRect, surfaceTypeIcons[i], GameIO.World.SurfaceType == i))
                {
                    GameIO.World.SurfaceType = i;
                    IsPreviewNeeded = true;
                }
                UI.Tooltip(btnRect, surfaceTitles[i], TooltipSide.Top);
            }
            Offset += cellSize + 5;
            Label("", false);

            int[] sizes = new int[] { 4, 8, 16, 32, 48, 64 };
            // Size buttons take the right two thirds of the row from Width / 3, in six equal
            // slices; the left third holds the label drawn with useOffset false.
            float sizeBtnSize = win.Width * (2f / 3f) / sizes.Length;
            for (int i = 0; i < sizes.Length; i++)
            {
                // The caption multiplies the chunk count by World.CHUNK_SIZE, but World.Width
                // stores and is compared with the unmultiplied count. For example, the button for
                // 8 chunks is selected when Width is 8.
                int size = sizes[i] * World.CHUNK_SIZE;
                if (UI.SelectableButtonX(win.Rect(win.Width / 3 + i * sizeBtnSize, Offset, sizeBtnSize, 30), size.ToString(), GameIO.World.Width == sizes[i]))
                {
                    GameIO.World.Width = sizes[i];
                    IsPreviewNeeded = true;
                }
            }
            Offset += 35;
            Label("", false);

            // The two shape buttons split the right two thirds into halves. Their selected flags
            // are opposites of one boolean, so exactly one shows as selected.
            if (UI.SelectableButtonX(win.Rect(win.Width / 3, Offset, win.Width / 3, 30), "Многоугольники", !GameIO.World.IsCubicLandscape))
            {
                GameIO.World.IsCubicLandscape = false;
                IsPreviewNeeded = true;
            }
            if (UI.SelectableButtonX(win.Rect(win.Width / 3 + win.Width / 3, Offset, win.Width / 3, 30), "Кубы", GameIO.World.IsCubicLandscape))
            {
                GameIO.World.IsCubicLandscape = true;
                IsPreviewNeeded = true;
            }
            Offset += 35;
            Label("", false);

            // Water, trees and caves each use a yes/no pair on the right half of the row, each
            // button a quarter of the width. Both buttons write the flag and request a new
            // preview.
            if (UI.SelectableButtonX(win.Rect(win.Width / 2, Offset, win.Width / 4, 30), "Да", GameIO.World.GenerateWater))
            {
                GameIO.World.GenerateWater = true;
                IsPreviewNeeded = true;
            }
            if (UI.SelectableButtonX(win.Rect(win.Width / 2 + win.Width / 4, Offset, win.Width / 4, 30), "Нет", !GameIO.World.GenerateWater))
            {
                GameIO.World.GenerateWater = false;
                IsPreviewNeeded = true;
            }
            Offset += 35;
            Label("", false);

            if (UI.SelectableButtonX(win.Rect(win.Width / 2, Offset, win.Width / 4, 30), "Да", GameIO.World.GenerateTrees))
            {
                GameIO.World.GenerateTrees = true;
                IsPreviewNeeded = true;
            }
            if (UI.SelectableButtonX(win.Rect(win.Width / 2 + win.Width / 4, Offset, win.Width / 4, 30), "Нет", !GameIO.World.GenerateTrees))
            {
                GameIO.World.GenerateTrees = false;
                IsPreviewNeeded = true;
            }
            Offset += 35;
            Label("", false);

            if (UI.SelectableButtonX(win.Rect(win.Width / 2, Offset, win.Width / 4, 30), "Да", GameIO.World.GenerateCaves))
            {
                GameIO.World.GenerateCaves = true;
                IsPreviewNeeded = true;
            }
            if (UI.SelectableButtonX(win.Rect(win.Width / 2 + win.Width / 4, Offset, win.Width / 4, 30), "Нет", !GameIO.World.GenerateCaves))
            {
                GameIO.World.GenerateCaves = false;
                IsPreviewNeeded = true;
            }
            Offset += 35;
            ScrollHeight = Offset;
        }
        // The content rect uses ScrollHeight from the previous run of DrawContent, which is 0
        // before the first run. A layout change therefore reaches the scroll range one call later.
        ScrollPos = Forge.FGUI.ScrollView(rect, ScrollPos, new Rect(0, 0, rect.width, ScrollHeight), DrawContent);
    }

    /// <summary>
    /// Draws the preview image, the seed controls and the preview and create buttons. It keeps
    /// RawSeed, the text being edited, apart from the parsed Menu.Seed.
    /// </summary>
    public class MapPreview : Forge.WindowControlRenderer<Forge.MenuItem>
    {
        readonly WorldSetupMenu Menu;

        Texture2D Preview;
        string RawSeed = "";

        public MapPreview(WorldSetupMenu Menu)
        {
            this.Menu = Menu;
            // Replaces any Seed set on the menu before the first Draw with a freshly generated
            // one.
            Menu.Seed = GeoEngine.Seed.Generate();
            RawSeed = Menu.Seed.ToString();
        }
        public override Rect Draw(Forge.MenuItem source)
        {
            // Keeps the position and width but stretches the height to the window's content
            // height, which anchors the bottom buttons.
            mainRect.Set(mainRect.x, mainRect.y, mainRect.width, window.ContentHeight);

            GUI.BeginGroup(mainRect);
            // The image is a square as wide as the panel. The thumbnail stands in while Preview is
            // null, which lasts from ApplyPreview until its callback delivers the map.
            Forge.FGUI.Draw(new Rect(0, 0, mainRect.width, mainRect.width), Preview ?? (Texture2D)UIResources.Thumbnail);

            var randBtnRect = new Rect(5, mainRect.width + 5, 30, 30);
            Forge.FGUI.Tooltip(randBtnRect, "Рандом", TooltipSide.Bottom, 6);
            if (Forge.FGUI.Button(randBtnRect, UIResources.Key))
            {
                ApplySeed(GeoEngine.Seed.Generate().ToString());
                ApplyPreview();
            }

            var textRect = new Rect(35, mainRect.width + 5, mainRect.width - 40, 30);
            // Limited to 16 characters; edits stay in RawSeed until ApplySeed parses them.
            RawSeed = GUI.TextField(textRect, RawSeed, 16);
            Forge.FGUI.Tooltip(textRect, "Зерно генерации мира", TooltipSide.Bottom, 6);

            // Any held key, including typing a seed, marks the preview as stale. Seed edits do not
            // pass through the option buttons that otherwise set the flag.
            if (Input.anyKey)
            {
                Menu.IsPreviewNeeded = true;
            }
            // Shown only while a preview is pending. It parses the typed seed, requests a new map
            // and clears the flag.
            if (Menu.IsPreviewNeeded && Forge.FGUI.Button(new Rect(10, mainRect.height - 100, mainRect.width - 20, 40), "Предпросмотр", Forge.ButtonStyle.Orange | Forge.ButtonStyle.Fill))
            {
                ApplySeed(RawSeed);
                ApplyPreview();
                Menu.IsPreviewNeeded = false;
            }

            if (Forge.FGUI.Button(new Rect(10, mainRect.height - 50, mainRect.width - 20, 40), "СОЗДАТЬ", Forge.ButtonStyle.Green | Forge.ButtonStyle.Fill))
            {
                // The typed seed is parsed again here, so a seed edited without previewing still
                // reaches World.Setup. The map is then serialised, and Global.MapData is sent
                // through the network game.
                ApplySeed(RawSeed);
                Menu.GameIO.World.Setup(Menu.Seed);
                Menu.GameIO.SerializeMapData();
                Menu.GameIO.NetworkGame.SendMap(Global.MapData, "");
            }

            GUI.EndGroup();

            return mainRect;
        }
        public void ApplySeed(string rawSeed)
        {
            // Replaces the text with the parsed seed's string form, so the field shows the value
            // actually used.
            Menu.Seed = GeoEngine.Seed.Parse(rawSeed);
            RawSeed = Menu.Seed.ToString();
        }
        public void ApplyPreview()
        {
            // Cleared first so Draw shows the thumbnail until the callback assigns the new map.
            Preview = null;
            Menu.GameIO.World.GetPreviewMap(128, Menu.Seed, (Texture2D map) =>
            {
                Preview = map;
            });
        }
    }
    /// <summary>
    /// Pairs the id stored in World.LandscapeType with the title shown in the button's tooltip and
    /// the icon drawn on it.
    /// </summary>
    public struct LandscapeType
    {
        public int id;
        public string title;
        public Forge.DynamicResource<Texture> icon;
        public LandscapeType(int id, string title, Forge.DynamicResource<Texture> icon)
        {
            this.id = id;
            this.title = title;
            this.icon = icon;
        }
    }
}
