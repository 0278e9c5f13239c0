/*
 * Draws an immediate-mode inventory window and a quick-select bar, and turns clicks, number keys
 * and the mouse wheel into the chosen block, shape, object and weapon IDs, which go back to the
 * caller through ref parameters. Draw paints the tabbed window on each GUI pass. Picking an item
 * there also puts it at the front of the matching quick list through SelectQuickItem.
 * DrawQuickPanel fills empty quick lists from purchased items and paints them, and UpdateInput
 * moves QuickPanelOffset over the list that matches Section. The editor tab fills or clears boxes
 * and spheres in the world and repeats each edit through the network sync call.
 */
using Forge;
using GeoEngine;
using Photon.Pun;
using SkyEngine;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the UI state that must outlive a single GUI pass: the open tab, scroll position, hover
/// text, editor corners and radius, and the three quick lists with their one shared cursor.
/// </summary>
public class Inventory
{
    //Game Surface
    public GameIO GameIO;

    //Menu items
    public InventoryState Section = InventoryState.Blocks;
    /// <summary>
    /// The Blocks, Objects and Weapons scroll views all read and write this one offset, so
    /// switching tabs keeps the previous tab's scroll position.
    /// </summary>
    public Vector2 ScrollOffset = Vector2.zero;

    //Description Title
    public string ItemText = "";

    //Editor
    public Offset3 SelectionA, SelectionB;
    /// <summary>
    /// Stored as a float because a slider edits it; every use casts it to int, which truncates, so
    /// 5.9 acts as 5.
    /// </summary>
    public float EditorRadius = 5;

    //Quick Panel
    public List<BlockPrototype> QuickBlocks = new List<BlockPrototype>();
    /// <summary>
    /// Filled by DrawQuickPanel with up to 8 purchased items when empty; SelectQuickItem keeps a
    /// non-empty list at the same length by dropping its last entry.
    /// </summary>
    public List<ObjectPrototype> QuickObjects = new List<ObjectPrototype>();
    public List<WeaponPrototype> QuickWeapons = new List<WeaponPrototype>();
    /// <summary>
    /// One index for all three quick lists, read against whichever list matches Section;
    /// UpdateInput clamps it to that list's range on every call.
    /// </summary>
    public int QuickPanelOffset;

    //Render
    public void Draw(GameIO GameIO, ref GameModeState GameMode, ref int BlockID, ref int Shape, ref int ObjectID, ref int WeaponID, Action<string> onStore, Action onClose, Action onSave, Action onMenu, Action onHelp)
    {
        //Get Surface
        this.GameIO = GameIO;

        //Render Offset Screen Position
        int OffsetX = Screen.width / 2 - 325;
        // Centers the 650x480 window; on a 1920x1080 screen this gives OffsetX 635 and OffsetY
        // 300.
        int OffsetY = Screen.height / 2 - 240;

        //Main Properties
        Rect MainRect = new Rect(OffsetX, OffsetY, 650, 480);
        // A 300x45 bar anchored 5 px from the bottom-right corner, holding the help, menu and save
        // or exit buttons.
        Rect DescriptionRect = new Rect(Screen.width - 305, Screen.height - 50, 300, 45);

        //Main
        GUI.Box(MainRect, "");
        // Taken before any content is drawn and used only at the end, to decide whether the hover
        // text under the window is shown.
        bool Hover = UI.Hover(MainRect);

        //Inventory Items
        float Y = OffsetY + 5, Gap = 50;

        //Blocks
        if (DrawInventoryTab(new Rect(OffsetX, Y, 50, 50), UIResources.Blocks, "Блоки", Section == InventoryState.Blocks))
        {
            Section = InventoryState.Blocks;
            // Choosing the Blocks or Objects tab also writes Build into the caller's GameMode; the
            // Editor tab leaves the mode as it is.
            GameMode = GameModeState.Build;
        }
        Y += Gap;

        //Objects
        if (DrawInventoryTab(new Rect(OffsetX, Y, 50, 50), UIResources.Objects, "Объекты", Section == InventoryState.Objects))
        {
            Section = InventoryState.Objects;
            GameMode = GameModeState.Build;
        }
        Y += Gap;

        if (DrawInventoryTab(new Rect(OffsetX, Y, 50, 50), UIResources.Params, "Редактор", Section == InventoryState.Editor))
        {
            Section = InventoryState.Editor;
        }
        Y += Gap;

        //Store
        if (DrawInventoryTab(new Rect(OffsetX, Y, 50, 50), UIResources.StoreDark, "Магазин", false))
        {
            // This tab is never drawn as selected and only opens the store with an empty item
            // string.
            onStore.Invoke("");
        }
        Y += Gap;

        //Separator
        GUI.DrawTexture(new Rect(OffsetX + 50, OffsetY, 5, 480), UIResources.Orange);

        //Blocks
        if (Section == InventoryState.Blocks)
        {
            // Shape buttons run in one 40 px row along the top of the content area, and the shape
            // picked here is written to the caller through the ref parameter.
            float Buttonsize = 40;
            //Shapes
            for (int i = 0; i < Prototypes.BlockShapes.Length; i++)
            {
                BlockShapePrototype Shape_BSP = Prototypes.BlockShapes[i];
                if (DrawFormButton(new Rect(OffsetX + 55 + Buttonsize * i, OffsetY, Buttonsize, Buttonsize), Shape_BSP, Shape == Shape_BSP.ID))
                {
                    Shape = Shape_BSP.ID;
                }
            }
            UI.Draw(new Rect(OffsetX + 55, OffsetY + Buttonsize, 595, 1), UIResources.Charcoal);

            //Сортировка блоков по категории.
            Dictionary<ItemCategory, List<BlockPrototype>> Categories = new Dictionary<ItemCategory, List<BlockPrototype>>();
            // Groups blocks by Category, creating each list the first time a category is seen, so
            // the view needs only one pass over the prototypes.
            foreach (BlockPrototype BP in Prototypes.Blocks)
            {
                if (!Categories.ContainsKey(BP.Category))
                    Categories.Add(BP.Category, new List<BlockPrototype>());
                Categories[BP.Category].Add(BP);
            }

            //Инвентарный список блоков. Определение полной высоты прокручиваемой области.
            int ScrollWidth = 573, ItemSize = ScrollWidth / 8; int ScrollHeight = 0;
            // ItemSize is 573/8 = 71 by integer division, giving 8 columns. Each category adds a
            // 30 px header plus Count/8 + 1 rows; with 10 blocks that is 30 + 71 + 71 = 172, the
            // same as the 30 + CeilToInt(10/8f)*71 the drawing loop advances by.
            foreach (List<BlockPrototype> BPS in Categories.Values)
            {
                //Размер заголовка категории
                ScrollHeight += 30;

                //Размер категории
                ScrollHeight += BPS.Count / 8 * ItemSize + ItemSize;
            }
            // The view starts at OffsetY+51, below the 40 px shape row and its 1 px line. Rects
            // drawn inside it use coordinates local to the view, so the grid starts at x 0 and y
            // 0.
            ScrollOffset = GUI.BeginScrollView(new Rect(OffsetX+55, OffsetY+51, 595, 424), ScrollOffset, new Rect(0, 0, ScrollWidth, ScrollHeight));

            //Отображение блоков
            float InnerOffsetY = 0;
            foreach (KeyValuePair<ItemCategory,List<BlockPrototype>> Category in Categories)
            {
                ItemCategory IC = Category.Key;
                List<BlockPrototype> List = Category.Value;
                //Отображение заголовка категории.
                GUI.Label(new Rect(5, InnerOffsetY, 200, 30), IC.Title);
                InnerOffsetY += 30;

                //Отображение списка блоков
                for (int i = 0; i < List.Count; i++)
                {
                    // Turns the flat index into a grid cell: i = 10 gives column 2 and row 1, so
                    // the button sits at x 142 and 71 px below the category header.
                    int ix = i % 8, iy = (i - ix) / 8;
                    BlockPrototype BP = List[i];
                    if (DrawInventoryButton(new Rect(ItemSize*ix, InnerOffsetY + ItemSize * iy, ItemSize, ItemSize), BP.ID, BP.MainTexture, BP.Name, BP.Description, BP.ID == BlockID, BP.IsPurchased()))
                    {
                        // Locked items still return a click. A purchased item becomes the selected
                        // block and moves to the front of the quick bar; a locked one opens the
                        // store at its own StoreItem.
                        if (BP.IsPurchased())
                        {
                            BlockID = BP.ID;
                            SelectQuickItem(BP);
                        }
                        else if (onStore != null)
                            onStore.Invoke(BP.StoreItem);
                    }
                }
                // Moves down by whole rows, so a category of 9 items takes two full rows before
                // the next header.
                InnerOffsetY += Mathf.CeilToInt(List.Count / 8f) * ItemSize;
            }
            GUI.EndScrollView();
        }

        //Objects
        if (Section == InventoryState.Objects)
        {
            //Сортировка объектов по категории.
            Dictionary<ItemCategory, List<ObjectPrototype>> Categories = new Dictionary<ItemCategory, List<ObjectPrototype>>();
            foreach (ObjectPrototype OP in Prototypes.Objects)
            {
                if (!Categories.ContainsKey(OP.Category))
                    Categories.Add(OP.Category, new List<ObjectPrototype>());
                Categories[OP.Category].Add(OP);
            }

            //Инвентарный список объектов. Определение полной высоты прокручиваемой области.
            int ScrollWidth = 573, ItemSize = ScrollWidth / 8; int ScrollHeight = 0;
            foreach (List<ObjectPrototype> OPS in Categories.Values)
            {
                //Размер заголовка категории
                ScrollHeight += 30;

                //Размер категории
                ScrollHeight += OPS.Count / 8 * ItemSize + ItemSize;
            }
            // Same grid as the blocks tab, but with no shape row the view starts at OffsetY+5 and
            // is 470 px tall.
            ScrollOffset = GUI.BeginScrollView(new Rect(OffsetX+55, OffsetY+5, 595, 470), ScrollOffset, new Rect(0, 0, ScrollWidth, ScrollHeight));

            //Отображение объектов
            float InnerOffsetY = 0;
            foreach (KeyValuePair<ItemCategory, List<ObjectPrototype>> Category in Categories)
            {
                ItemCategory IC = Category.Key;
                List<ObjectPrototype> List = Category.Value;
                //Отображение заголовка категории.
                GUI.Label(new Rect(5, InnerOffsetY, 200, 30), IC.Title);
                InnerOffsetY += 30;

                //Отображение списка объектов
                for (int i = 0; i < List.Count; i++)
                {
                    int ix = i % 8, iy = (i - ix) / 8;
                    ObjectPrototype OP = List[i];
                    if (DrawInventoryButton(new Rect(ItemSize*ix, InnerOffsetY + ItemSize * iy, ItemSize, ItemSize), OP.ID, OP.Icon, OP.Name, OP.Description, ObjectID == OP.ID, OP.IsPurchased()))
                    {
                        if (OP.IsPurchased())
                        {
                            ObjectID = OP.ID;
                            SelectQuickItem(OP);
                        }
                        else if (onStore != null)
                            onStore.Invoke(OP.StoreItem);
                    }
                }
                InnerOffsetY += Mathf.CeilToInt(List.Count / 8f) * ItemSize;
            }
            GUI.EndScrollView();
        }

        //Weapons
        if (Section == InventoryState.Weapons)
        {
            // Only purchased weapons are listed, with no categories, so the height is simply
            // Length/8 + 1 rows of 71 px.
            WeaponPrototype[] WeaponPrototypes = WeaponPrototype.GetPurchased();
            int ScrollWidth = 573, ItemSize = ScrollWidth / 8, ScrollHeight = (WeaponPrototypes.Length / 8 + 1) * ItemSize;
            ScrollOffset = GUI.BeginScrollView(new Rect(OffsetX+55, OffsetY+5, 595, 470), ScrollOffset, new Rect(0, 0, ScrollWidth, ScrollHeight));
            for (int i = 0; i < WeaponPrototypes.Length; i++)
            {
                int ix = i % 8, iy = (i - ix) / 8;
                WeaponPrototype OP = WeaponPrototypes[i];
                if (DrawInventoryButton(new Rect(ItemSize * ix, ItemSize * iy, ItemSize, ItemSize), OP.ID, OP.Icon, OP.Name, OP.Description, WeaponID == OP.ID, OP.IsPurchased()))
                {
                    // The list holds only purchased weapons, so a click selects the weapon without
                    // the store branch the other tabs use.
                    WeaponID = OP.ID;
                    SelectQuickItem(OP);
                }
            }
            GUI.EndScrollView();
        }

        //Editor
        if (Section == InventoryState.Editor)
        {
            //Inner Offset
            float InnerOffsetX = 0, InnerOffsetY = 0;

            //Rect
            Func<Rect> labelRect = () => new Rect(OffsetX + InnerOffsetX, OffsetY + InnerOffsetY - 25, 300, 20);
            // Both lambdas capture InnerOffsetX and InnerOffsetY as variables, not as values, so
            // each later assignment moves every rect built after it. The label sits 25 px above
            // its row, and button n is 55*n px to the right.
            Func<int, Rect> buttonRect = (n) => new Rect(OffsetX + InnerOffsetX + 55 * n, OffsetY + InnerOffsetY, 50, 50);

            //Цикл Дня
            InnerOffsetX = 60; InnerOffsetY = 30;
            GUI.Label(labelRect.Invoke(), "Время суток");
            // Each button writes a fixed value to Sky.Timer; writing 35 / 100f makes the division
            // float, giving 0.35 rather than integer 0.
            if (GUI.Button(buttonRect.Invoke(0), UIResources.Morning)) Sky.Timer = 35 / 100f;
            if (GUI.Button(buttonRect.Invoke(1), UIResources.Day)) Sky.Timer = 60 / 100f;
            if (GUI.Button(buttonRect.Invoke(2), UIResources.Evening)) Sky.Timer = 85 / 100f;
            if (GUI.Button(buttonRect.Invoke(3), UIResources.Night)) Sky.Timer = 20 / 100f;

            InnerOffsetX = 340; InnerOffsetY = 30;
            GUI.Label(labelRect.Invoke(), "Погода");
            if (GUI.Button(buttonRect.Invoke(0), UIResources.Sunny)) Sky.WeatherID = 0;
            if (GUI.Button(buttonRect.Invoke(1), UIResources.Rainy)) Sky.WeatherID = 1;

            WorldEditor Editor = GameIO.World.Editor;
            // The player's position as whole blocks, half a block below the transform: (3.7, 10.2,
            // -1.4) becomes (3, 9, -1). The cast truncates toward zero rather than flooring, so
            // -1.4 gives -1.
            Offset3 O3 = new Offset3((int)GameIO.transform.position.x, (int)(GameIO.transform.position.y - 0.5f), (int)GameIO.transform.position.z);
            // Built from GameIO's own BlockID and Shape, not from the ref parameters this method
            // received.
            Block Block = new Block() { ID=(byte)GameIO.BlockID, Shape=(byte)GameIO.Shape };
            //Выделение точек
            InnerOffsetX = 60; InnerOffsetY = 130;
            GUI.Label(labelRect.Invoke(), "Выбор точек");
            // Each corner is set from the player's current block position, not from a world pick.
            if (GUI.Button(buttonRect.Invoke(0), "A")) SelectionA = O3;
            if (GUI.Button(buttonRect.Invoke(1), "B")) SelectionB = O3;
            Offset3 So = SelectionA;
            Offset3 Fo = SelectionB;
            // These are the box's extents in blocks along each axis, both corners included, as the
            // fills count them, so Size is the box volume. For A=(0,0,0) and B=(10,10,10) it is
            // 11*11*11 = 1331.
            float Xd = Math.Abs(So.x - Fo.x) + 1F, Yd = Math.Abs(So.y - Fo.y) + 1F, Zd = Math.Abs(So.z - Fo.z) + 1F;
            int Size = (int)(Xd * Yd * Zd);

            //Ограничение размера редактирования
            bool EnableMore = Size < 3000;

            // Shows both corners and the volume, with the noun form picked by
            // TextUtils.WordByNumber from Size. When EnableMore is false, that is at 3000 blocks
            // or more, a red limit warning is added.
            GUI.Label(new Rect(OffsetX + InnerOffsetX + 130, OffsetY + InnerOffsetY - 5, 300, 20), string.Format("ЛКМ - Точка A: {0},{1},{2}\nПКМ - Точка B: {3},{4},{5}\nОбъём: {6} {7} {8}",
            So.x, So.y, So.z, Fo.x, Fo.y, Fo.z, Size, TextUtils.WordByNumber(Size, "блок", "блока", "блоков"), !EnableMore ? "<color=red>(максимальный объем: 3000 блоков!)</color>" : ""));

            // In multiplayer only the master client may edit. GUI.enabled stays false until it is
            // reset at the end of this tab, so a large A-B box or a non-master client also
            // disables the around-yourself buttons and the radius slider.
            bool EnableByNetwork = !Global.IsMultiplayer || PhotonNetwork.IsMasterClient;
            GUI.enabled = EnableMore && EnableByNetwork;

            //Заполнение A-B
            InnerOffsetX = 60; InnerOffsetY = 230;
            GUI.Label(labelRect.Invoke(), "Заполнить по точкам");
            UI.GreenButtons();

            //Заполнение A-B-Куб
            UI.Tooltip(buttonRect.Invoke(0), "Сплошной");
            if (GUI.Button(buttonRect.Invoke(0), UIResources.CubeSolid))
            {
                // Fill receives no corners, so Select must run first to give it the box. The same
                // corners, shape, method and block are then sent through EditorSync so other
                // players apply the same edit.
                Editor.Select(SelectionA, SelectionB);
                Editor.Fill(new Cube(), Block, FillMethod.Solid);
                GameIO.NetworkGame.EditorSync(So, Fo, ShapeType.Cube, FillMethod.Solid, Block.ID, Block.Shape);
            }

            //Границы A-B-Куб
            UI.Tooltip(buttonRect.Invoke(1), "По краям");
            if (GUI.Button(buttonRect.Invoke(1), UIResources.CubeStroke))
            {
                Editor.Select(SelectionA, SelectionB);
                Editor.Fill(new Cube(), Block, FillMethod.Stroke);
                GameIO.NetworkGame.EditorSync(So, Fo, ShapeType.Cube, FillMethod.Stroke, Block.ID, Block.Shape);
            }

            //Стены A-B-Куб
            UI.Tooltip(buttonRect.Invoke(2), "Стены");
            if (GUI.Button(buttonRect.Invoke(2), UIResources.CubeWalls))
            {
                Editor.Select(SelectionA, SelectionB);
                Editor.Fill(new Cube(), Block, FillMethod.Walls);
                GameIO.NetworkGame.EditorSync(So, Fo, ShapeType.Cube, FillMethod.Walls, Block.ID, Block.Shape);
            }

            //Очистка A-B-Куб
            UI.Tooltip(buttonRect.Invoke(3), "Очистить");
            if (GUI.Button(buttonRect.Invoke(3), UIResources.CubeClear))
            {
                Editor.Select(SelectionA, SelectionB);
                // Clearing fills with a default Block and syncs block ID 0 and shape 0 to match
                // it.
                Editor.Fill(new Cube(), new Block(), FillMethod.Solid);
                GameIO.NetworkGame.EditorSync(So, Fo, ShapeType.Cube, FillMethod.Solid, 0, 0);
            }
            // The sphere buttons form a second row 55 px below the cube row, and slot 2 is left
            // empty because there is no sphere walls fill.
            InnerOffsetY = 285;

            //Заполнение A-B-Сфера
            UI.Tooltip(buttonRect.Invoke(0), "Сплошной");
            if (GUI.Button(buttonRect.Invoke(0), UIResources.SphereSolid))
            {
                Editor.Select(SelectionA, SelectionB);
                Editor.Fill(new Sphere(), Block, FillMethod.Solid);
                GameIO.NetworkGame.EditorSync(So, Fo, ShapeType.Sphere, FillMethod.Solid, Block.ID, Block.Shape);
            }

            //Границы A-B-Сфера
            UI.Tooltip(buttonRect.Invoke(1), "По краям");
            if (GUI.Button(buttonRect.Invoke(1), UIResources.SphereStroke))
            {
                Editor.Select(SelectionA, SelectionB);
                Editor.Fill(new Sphere(), Block, FillMethod.Stroke);
                GameIO.NetworkGame.EditorSync(So, Fo, ShapeType.Sphere, FillMethod.Stroke, Block.ID, Block.Shape);
            }

            //Очистка A-B-Сфера
            UI.Tooltip(buttonRect.Invoke(3), "Очистить");
            if (GUI.Button(buttonRect.Invoke(3), UIResources.SphereClear))
            {
                Editor.Select(SelectionA, SelectionB);
                Editor.Fill(new Sphere(), new Block(), FillMethod.Solid);
                GameIO.NetworkGame.EditorSync(So, Fo, ShapeType.Sphere, FillMethod.Solid, 0, 0);
            }

            // Restores the default button colors before the red-tinted around-yourself group.
            UI.DefaultButtons();

            //Заполнение вокруг
            InnerOffsetX = 340; InnerOffsetY = 230;
            GUI.Label(labelRect.Invoke(), "Заполнить вокруг себя");
            UI.RedButtons();

            //Заполнение вокруг
            UI.Tooltip(buttonRect.Invoke(0), "Сплошной");
            if (GUI.Button(buttonRect.Invoke(0), UIResources.CubeSolid))
            {
                // The box is centered on the player's block with the truncated radius. The synced
                // corners are read from the editor after CubeAround returns, so they are whatever
                // the editor holds once the fill is done.
                Editor.CubeAround(O3, (int)EditorRadius, Block);
                GameIO.NetworkGame.EditorSync(Editor.SelectionA, Editor.SelectionB, ShapeType.Cube, FillMethod.Solid, Block.ID, Block.Shape);
            }

            //Границы вокруг-Куб
            UI.Tooltip(buttonRect.Invoke(1), "По краям");
            if (GUI.Button(buttonRect.Invoke(1), UIResources.CubeStroke))
            {
                Editor.CubeAround(O3, (int)EditorRadius, Block, FillMethod.Stroke);
                GameIO.NetworkGame.EditorSync(Editor.SelectionA, Editor.SelectionB, ShapeType.Cube, FillMethod.Stroke, Block.ID, Block.Shape);
            }

            //Стены вокруг-Куб
            UI.Tooltip(buttonRect.Invoke(2), "Стены");
            if (GUI.Button(buttonRect.Invoke(2), UIResources.CubeWalls))
            {
                Editor.CubeAround(O3, (int)EditorRadius, Block, FillMethod.Walls);
                GameIO.NetworkGame.EditorSync(Editor.SelectionA, Editor.SelectionB, ShapeType.Cube, FillMethod.Walls, Block.ID, Block.Shape);
            }

            //Очистка вокруг-Куб
            UI.Tooltip(buttonRect.Invoke(3), "Очистить");
            if (GUI.Button(buttonRect.Invoke(3), UIResources.CubeClear))
            {
                Editor.CubeAround(O3, (int)EditorRadius, new Block());
                GameIO.NetworkGame.EditorSync(Editor.SelectionA, Editor.SelectionB, ShapeType.Cube, FillMethod.Solid, 0, 0);
            }
            // Sphere row below the cube row, mirroring the A-B layout with the walls slot left
            // empty.
            InnerOffsetY = 285;

            //Заполнение вокруг
            UI.Tooltip(buttonRect.Invoke(0), "Сплошной");
            if (GUI.Button(buttonRect.Invoke(0), UIResources.SphereSolid))
            {
                Editor.SphereAround(O3, (int)EditorRadius, Block);
                GameIO.NetworkGame.EditorSync(Editor.SelectionA, Editor.SelectionB, ShapeType.Sphere, FillMethod.Solid, Block.ID, Block.Shape);
            }

            //Границы вокруг-Сфера
            UI.Tooltip(buttonRect.Invoke(1), "По краям");
            if (GUI.Button(buttonRect.Invoke(1), UIResources.SphereStroke))
            {
                Editor.SphereAround(O3, (int)EditorRadius, Block, FillMethod.Stroke);
                GameIO.NetworkGame.EditorSync(Editor.SelectionA, Editor.SelectionB, ShapeType.Sphere, FillMethod.Stroke, Block.ID, Block.Shape) ;
            }

            //Очистка вокруг-Сфера
            UI.Tooltip(buttonRect.Invoke(3), "Очистить");
            if (GUI.Button(buttonRect.Invoke(3), UIResources.SphereClear))
            {
                Editor.SphereAround(O3, (int)EditorRadius, new Block());
                GameIO.NetworkGame.EditorSync(Editor.SelectionA, Editor.SelectionB, ShapeType.Sphere, FillMethod.Solid, 0, 0);
            }
            // The radius row below shows the truncated value and a slider limited to 1..10.
            // Resetting GUI.enabled to true at the end matters because IMGUI keeps the flag, and
            // anything drawn later would stay disabled without it.
            UI.DefaultButtons();

            //Радиус заполнения вокруг
            InnerOffsetY = 380;

            //Рисовать радиус
            GUI.Label(labelRect.Invoke(), "Радиус: " + (int)EditorRadius);

            //Устанавливать радиус
            EditorRadius = GUI.HorizontalSlider(new Rect(OffsetX + InnerOffsetX, OffsetY + InnerOffsetY, 200, 20), EditorRadius, 1, 10);

            //Конец раздела редактирования
            GUI.enabled = true;
        }

        //Отображение текста ItemText при наведении на любой элемент интерфейса инвентаря.
        if (Hover)
        {
            // ItemText is written only while an item is hovered and is never cleared, so this line
            // keeps showing the last hovered item until another one replaces it.
            GUI.Label(new Rect(OffsetX, OffsetY + 480 + 3, 650, 30), ItemText, "WhiteText");
        }

        //Drawing description title
        GUI.Box(DescriptionRect, "");
        
        //Layout Info
        float SectionWidth = DescriptionRect.width / 3 - 2, SectionHeight = DescriptionRect.height - 4;
        // Splits the bottom bar into thirds: with width 300 and height 45 each button is 98x41,
        // starting at x+2, x+102 and x+202.
        float SectionX = DescriptionRect.x + 2, SectionY = DescriptionRect.y + 2;
        
        //Containt
        if (GUI.Button(new Rect(SectionX, SectionY, SectionWidth, SectionHeight), "Управление"))
        {
            onHelp.Invoke();
        }

        if (GUI.Button(new Rect(SectionX + DescriptionRect.width / 3, SectionY, SectionWidth, SectionHeight), "Меню"))
        {
            onMenu.Invoke();
        }

        // A map that IsOwned reports as owned gets a green Save button; otherwise that slot is a
        // red Exit button that calls onMenu.
        bool isConnectedMap = false;
        if (Global.CurrentMap != null)
            isConnectedMap = Global.CurrentMap.IsOwned();
        if (isConnectedMap)
        {
            UI.GreenButtons();
            if (GUI.Button(new Rect(SectionX + DescriptionRect.width / 3 * 2, SectionY, SectionWidth - 2, SectionHeight), "Сохранить"))
            {
                onSave.Invoke();
            }
            UI.DefaultButtons();
        }
        else
        {
            UI.RedButtons();
            if (GUI.Button(new Rect(SectionX + DescriptionRect.width / 3 * 2, SectionY, SectionWidth - 2, SectionHeight), "Выйти"))
            {
                onMenu.Invoke();
            }
            UI.DefaultButtons();
        }

        // Input.mousePosition counts y up from the bottom, while GUI rects count it down from the
        // top, so it is flipped: with a 1080 px screen, mouse y 100 becomes 980.
        Vector2 ScreenMouseOffset = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        // Closes the inventory when the left button is released outside both the window and the
        // bottom bar; GetKeyUp is true only in the frame of release.
        if (Input.GetKeyUp(KeyCode.Mouse0) && !MainRect.Contains(ScreenMouseOffset) && !DescriptionRect.Contains(ScreenMouseOffset))
            onClose();
    }
    /// <summary>
    /// Draws a slot and returns the click from GUI.Button, which is drawn first so the icon and
    /// overlays paint over it. Hovering writes ItemText as a side effect, and a locked slot still
    /// reports clicks, leaving the caller to decide between selecting and opening the store.
    /// </summary>
    public bool DrawInventoryButton(Rect rect, int ID, Texture Icon, string Title, string Description, bool isSelected, bool isEnabled)
    {
        //иницилизация
        bool Result = GUI.Button(rect, "", "SlimButton");
        // Icon area inset by 5 px on each side, so a 71 px slot shows a 61 px icon.
        Rect LocalPos = new Rect(rect.x + 5, rect.y + 5, rect.width - 10, rect.height - 10);

        //отображение
        UI.Draw(LocalPos, Icon);
       
        if (isSelected)
            UI.Draw(new Rect(rect.x+5, rect.y + rect.height-5, rect.width-10, 5), UIResources.Green);

        if (UI.Hover(rect))
        {
            //отображение текста при наведении
            ItemText = string.Format("• ID: {0} • {1}", ID, Title);
            // The text reads "• ID: 12 • Title", and " • Description" is added only when
            // Description is not empty.
            if (Description != "")
            {
                ItemText += " • " + Description;
            }
        }
        // A locked slot gets a half-transparent black layer and a lock icon over its picture.
        if (!isEnabled)
        {
            FGUI.DrawColor(LocalPos, new Color(0, 0, 0, 0.5F));
            FGUI.Draw(LocalPos, UIResources.Lock);
        }

        return Result;
    }
    /// <summary>
    /// A square tab with a 34 px icon on a 50 px button; the selected tab gets a 3 px orange strip
    /// on its right edge, and the title appears as a tooltip on the left.
    /// </summary>
    public bool DrawInventoryTab(Rect rect, Texture Icon, string Title, bool isSelected)
    {
        bool Result = GUI.Button(rect, "", "SlimButton");
        UI.Draw(new Rect(rect.x + 8, rect.y + 8, rect.width - 16, rect.height - 16), Icon);
        if (isSelected)
            UI.Draw(new Rect(rect.x + rect.width - 3, rect.y, 3, rect.height), UIResources.Orange);

        if (UI.Hover(rect))
        {
            UI.Tooltip(rect, Title, TooltipSide.Left);
        }
        return Result;
    }
    /// <summary>
    /// Like DrawInventoryTab, but the selected shape is marked by a 3 px charcoal strip along the
    /// bottom and the tooltip appears above.
    /// </summary>
    public bool DrawFormButton(Rect rect, BlockShapePrototype FP, bool isSelected)
    {
        bool Result = GUI.Button(rect, "", "SlimButton");
        UI.Draw(new Rect(rect.x + 8, rect.y + 8, rect.width - 16, rect.height - 16), FP.Icon);
        if (isSelected)
            UI.Draw(new Rect(rect.x, rect.y + rect.height - 3, rect.width, 3), UIResources.Charcoal);

        if (UI.Hover(rect))
        {
            UI.Tooltip(rect, FP.Title, TooltipSide.Top);
        }
        return Result;
    }

    //Quick Panel
    public void DrawQuickPanel()
    {
        // The lists fill lazily and only while empty, taking the first 8 purchased items. Once a
        // list has items, later purchases reach the bar only through SelectQuickItem.
        if (QuickBlocks.Count == 0)
        {
            BlockPrototype[] Blocks = BlockPrototype.GetPurchased();
            for (int i = 0; i < Blocks.Length && i < 8; i++)
            {
                QuickBlocks.Add(Blocks[i]);
            }
        }
        if (QuickObjects.Count == 0)
        {
            ObjectPrototype[] Objects = ObjectPrototype.GetPurchased();
            for (int i = 0; i < Objects.Length && i < 8; i++)
            {
                QuickObjects.Add(Objects[i]);
            }
        }
        if (QuickWeapons.Count == 0)
        {
            WeaponPrototype[] weaponPrototypes = WeaponPrototype.GetPurchased();
            for (int i = 0; i < weaponPrototypes.Length && i < 8; i++)
            {
                QuickWeapons.Add(weaponPrototypes[i]);
            }
        }

        //Panel Layout
        Rect rect = new Rect(10, Screen.height - 40, 40, 40);

        // Only the list matching Section is drawn, and an item is marked when its position equals
        // QuickPanelOffset.
        if (Section == InventoryState.Blocks)
        {
            int Offset = 0;
            foreach (BlockPrototype BP in QuickBlocks)
            {
                DrawQuickItem(rect, Offset, BP.MainTexture, Offset == QuickPanelOffset);
                Offset++;
            }
        }

        if (Section == InventoryState.Objects)
        {
            int Offset = 0;
            foreach (ObjectPrototype OP in QuickObjects)
            {
                DrawQuickItem(rect, Offset, OP.Icon, Offset == QuickPanelOffset);
                Offset++;
            }
        }

        if (Section == InventoryState.Weapons)
        {
            int Offset = 0;
            foreach (WeaponPrototype WP in QuickWeapons)
            {
                DrawQuickItem(rect, Offset, WP.Icon, Offset == QuickPanelOffset);
                Offset++;
            }
        }
    }
    public void DrawQuickItem(Rect rect, int Offset, Texture T, bool isSelected)
    {
        // Moves the slot right by Offset widths: with the 40 px base rect at x 10, Offset 3 lands
        // at x 130.
        rect = new Rect(rect.x + Offset * rect.width, rect.y, rect.width, rect.height);

        // A green square inset 4 px with a white one inset 5 px over it leaves a 1 px green frame
        // around the white background.
        UI.Draw(new Rect(rect.x + 4, rect.y + 4, rect.width - 8, rect.height - 8), UIResources.Green);
        UI.Draw(new Rect(rect.x + 5, rect.y + 5, rect.width - 10, rect.height - 10), UIResources.White);

        UI.Draw(new Rect(rect.x + 5, rect.y + 5, rect.width - 10, rect.height - 10), T);
        // The selected slot gets a 2 px white bar along its bottom edge.
        if (isSelected)
            UI.Draw(new Rect(rect.x, rect.y + rect.height - 2, rect.width, 2), UIResources.White);
    }
    public void UpdateInput(ref int BlockID, ref int ObjectID, ref int WeaponID)
    {
        // The scroll axis is positive when the wheel rolls up and negative when it rolls down.
        float mouseAxis = Input.GetAxis("Mouse ScrollWheel");

        bool Up = mouseAxis > 0;
        bool Down = mouseAxis < 0;
        bool SetKey = false;

        KeyCode[] Keys = new KeyCode[] { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8 };

        // The loop does not stop at a match, so if several number keys are released in the same
        // frame the highest one wins.
        for (int i = 0; i < Keys.Length; i++)
            if (Input.GetKeyUp(Keys[i]))
            {
                QuickPanelOffset = i;
                SetKey = true;
            }

        // The wheel is applied after the keys, so rolling up moves the cursor one slot left of a
        // key just chosen and rolling down one slot right.
        if (Up)
            QuickPanelOffset--;
        if (Down)
            QuickPanelOffset++;

        int MaxItems = 0;
        if (Section == InventoryState.Blocks)
            MaxItems = QuickBlocks.Count;
        if (Section == InventoryState.Objects)
            MaxItems = QuickObjects.Count;
        if (Section == InventoryState.Weapons)
            MaxItems = QuickWeapons.Count;
        // The clamp runs after the keys and wheel have moved the offset, so every path into the
        // index below sees a valid range. With an empty list MaxItems is 0, the offset first
        // becomes -1 and is then raised to 0, which is why the reads below also check Count != 0.
        if (QuickPanelOffset >= MaxItems)
            QuickPanelOffset = MaxItems - 1;
        if (QuickPanelOffset < 0)
            QuickPanelOffset = 0;

        // The cursor is clamped on every call, but IDs are written back only in a frame with wheel
        // or key input, and only when the current list is not empty.
        if ((Up || Down || SetKey))
        {
            if (Section == InventoryState.Blocks && QuickBlocks.Count != 0)
            {
                BlockID = QuickBlocks[QuickPanelOffset].ID;
            }
            if (Section == InventoryState.Objects && QuickObjects.Count != 0)
            {
                ObjectID = QuickObjects[QuickPanelOffset].ID;
            }
            if (Section == InventoryState.Weapons && QuickWeapons.Count != 0)
            {
                WeaponID = QuickWeapons[QuickPanelOffset].ID;
            }
        }
    }
    /// <summary>
    /// Puts P at the front and drops the last entry by reversing twice: [a,b,c] reverses to
    /// [c,b,a], c is removed, P is added giving [b,a,P], and reversing again gives [P,a,b]. An
    /// empty list ends as [P]. An item already in the list is not moved, and the cursor then goes
    /// to wherever P sits.
    /// </summary>
    public void SelectQuickItem(BlockPrototype P)
    {
        if (!QuickBlocks.Contains(P))
        {
            QuickBlocks.Reverse();
            if (QuickBlocks.Count > 0) QuickBlocks.RemoveAt(0);
            QuickBlocks.Add(P);
            QuickBlocks.Reverse();
        }
        if (QuickBlocks.Contains(P))
        {
            QuickPanelOffset = QuickBlocks.IndexOf(P);
        }
        else QuickPanelOffset = 0;
    }
    /// <summary>
    /// Same front-insert and cursor update as the block overload, applied to the object quick list.
    /// </summary>
    public void SelectQuickItem(ObjectPrototype P)
    {
        if (!QuickObjects.Contains(P))
        {
            QuickObjects.Reverse();
            if (QuickObjects.Count > 0) QuickObjects.RemoveAt(0);
            QuickObjects.Add(P);
            QuickObjects.Reverse();
        }
        if (QuickObjects.Contains(P))
            QuickPanelOffset = QuickObjects.IndexOf(P);
        else QuickPanelOffset = 0;
    }
    /// <summary>
    /// Same front-insert and cursor update as the block overload, applied to the weapon quick list.
    /// </summary>
    public void SelectQuickItem(WeaponPrototype P)
    {
        if (!QuickWeapons.Contains(P))
        {
            QuickWeapons.Reverse();
            if (QuickWeapons.Count > 0) QuickWeapons.RemoveAt(0);
            QuickWeapons.Add(P);
            QuickWeapons.Reverse();
        }
        if (QuickWeapons.Contains(P))
            QuickPanelOffset = QuickWeapons.IndexOf(P);
        else QuickPanelOffset = 0;
    }
}
