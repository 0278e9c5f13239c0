/*
 * Draws an information window with three tabs chosen from a side menu: a key-binding table, a
 * changelog fetched on demand, and build and credit details. Draw rebuilds the menu and picks the
 * tab from State on every call. All tabs draw inside one scroll view that shares ScrollPos and
 * viewRect. Each tab's drawing code writes back its content size for the next call's scroll view.
 * The changelog is requested through GetChangeLog only when its menu item is chosen.
 */
using UnityEngine;
using Forge;
using System;

public class Info
{
    public Window MainWindow = new Window("Информация", 300, 300);

    /// <summary>
    /// Scroll offset shared by all three tabs, so switching tabs keeps the previous tab's offset.
    /// </summary>
    public Vector2 ScrollPos = Vector2.zero;

    /// <summary>
    /// Selects which tab Draw renders; it holds the enum's zero value until a menu item sets it.
    /// </summary>
    public InfoState State;
    /// <summary>
    /// Content size of the tab drawn last. It is written at the end of each scroll view callback
    /// and passed as the content rect to the next ScrollView call, so the scroll extent always
    /// comes from the previous draw.
    /// </summary>
    Rect viewRect;

    /// <summary>
    /// Requests the changelog only while none is stored. The callback stores the result, and until
    /// then the changelog tab shows a loading label.
    /// </summary>
    public void GetChangeLog()
    {
        if (ChangeLog == null) 
        {
            APIMethods.GetChangeLog((log) =>
            {
                ChangeLog = log;
            });
        }
    }

    /// <summary>
    /// Null until the API callback delivers it; null decides both whether to fetch and whether to
    /// show the loading label.
    /// </summary>
    ChangeLogVersion[] ChangeLog;

    /// <summary>
    /// Close is assigned to the window's close handler on each draw.
    /// </summary>
    public void Draw(Action Close)
    {
        MainWindow.Draw((win) =>
        {
            // The menu is rebuilt on every draw. Each item pairs an action that sets State with a
            // predicate that reports whether it is the active tab, and the changelog item also
            // starts the fetch.
            win.SideMenuItems = new MenuItem[]
            {
                new MenuItem("Управление", UIResources.Controls, () => State = InfoState.Controls, () => State == InfoState.Controls),
                new MenuItem("История версий", UIResources.ChangeLog, () => { State = InfoState.ChangeLog; GetChangeLog(); }, () => State == InfoState.ChangeLog),
                new MenuItem("О приложении", UIResources.Credits, () => State = InfoState.Credits, () => State == InfoState.Credits),
            };
            win.OnClose = Close;

            // The viewport fills the content area less one padding at the bottom, while the table
            // rect spans the whole window size through win.Rect.
            var viewr = new Rect(0, 0, win.ContentWidth, win.ContentHeight - win.Padding); // view rect
            var tabler = win.Rect(0, 0, win.Width, win.Height); // table rect

            if (State == InfoState.Controls)
            {
                ScrollPos = FGUI.ScrollView(viewr, ScrollPos, viewRect, (pos) =>
                {
                    // Rows are rebuilt on every draw, so the purchase checks below reflect the
                    // store at draw time. Empty rows act as spacers, and italic rows act as
                    // section headers.
                    var rows = new UserView.TableRow[]
                    {
                        new UserView.TableRow("<i>Навигация:</i>", "", ""),
                        new UserView.TableRow("Инвентарь", "E", ""),
                        new UserView.TableRow("Меню", "Esc / M", ""),
                        new UserView.TableRow("Чат", "T / Enter", ""),
                        new UserView.TableRow("Список игроков", "Tab", ""),

                        new UserView.TableRow("", "", ""),
                        new UserView.TableRow("<i>Персонаж:</i>", "", ""),

                        new UserView.TableRow("Двигаться", "WASD", ""),
                        new UserView.TableRow("Прыжок", "Space", ""),
                        new UserView.TableRow("Бег", "Shift", ""),
                        new UserView.TableRow("Респавн", "R", ""),
                        new UserView.TableRow("Фонарик", "Q", ""),

                        new UserView.TableRow("", "", ""),
                        new UserView.TableRow("<i>Читы:</i>", "", ""),

                        new UserView.TableRow($"Быстрый бег {(Store.IsPurchased("run") ? "" : "(не куплено)")}", "B", ""),
                        new UserView.TableRow($"Полёт {(Store.IsPurchased("fly") ? "" : "(не куплено)")}", "N", ""),

                        new UserView.TableRow("", "", ""),
                        new UserView.TableRow("<i>Блоки:</i>", "", ""), 
                        
                        new UserView.TableRow("Поставить блок", "Правая кнопка", ""),
                        new UserView.TableRow("Сломать блок", "Левая кнопка", ""),
                        new UserView.TableRow("Повернуть объект", "Колесо", ""),
                        new UserView.TableRow("Взаимодействовать", "ПКМ", ""),
                        new UserView.TableRow("Быстрый инвентарь", "Колесо / 1..8", ""),

                        new UserView.TableRow("", "", ""),
                        new UserView.TableRow("<i>Прочее:</i>", "", ""),

                        new UserView.TableRow("Скрыть/показать интерфейс", "U", ""),

                        new UserView.TableRow("Снимок экрана (скриншот)", "P", ""),
                        new UserView.TableRow("", "", "")
                    };
                    // DrawTable returns the area it used, which becomes the content size for the
                    // next scroll view call.
                    viewRect = UserView.DrawTable(tabler, rows);
                });
            }

            if (State == InfoState.ChangeLog)
            {
                if (ChangeLog != null)
                {
                    ScrollPos = FGUI.ScrollView(viewr, ScrollPos, viewRect, (pos) =>
                    {
                        // Layout runs top to bottom, with cursor marking the next free position
                        // and starting one padding in from the top-left corner.
                        var padding = new Vector2(win.Padding, win.Padding);
                        var cursor = padding;

                        foreach (var version in ChangeLog)
                        {
                            // Each version gets a 30-pixel header line with its number, title and
                            // date.
                            GUI.Label(new Rect(cursor, new Vector2(win.Width, 30)), $"v {version.version} / {version.title} ({version.date})");
                            cursor.y += 30;

                            foreach (var element in version.elements)
                            {
                                string title = element.category.title;
                                string text = element.text;

                                var style = FGUIStyles.LabelSmall;

                                float gap = 5;
                                float width = win.Width;
                                // Entry height comes from the small label style wrapping the text
                                // at the window width. The 5-pixel colour bar beside the text
                                // takes that same height.
                                float height = style.CalcHeight(new GUIContent(text), width);
                                var LineRect = new Rect(cursor, new Vector2(5, height));

                                // The bar is coloured by the entry's category, and hovering over
                                // it shows the category title. The text starts after the bar plus
                                // the gap, so for text 18 pixels tall the cursor moves down 23.
                                FGUI.DrawColor(LineRect, FGUIColors.Parse(element.category.color), 5, 0);
                                FGUI.Tooltip(LineRect, title, TooltipSide.Right, 6);
                                FGUI.Label(new Rect(cursor.x + LineRect.width + gap, cursor.y, width, height), text, style);

                                cursor.y += height + gap;
                            }

                            // A one-pixel separator closes each version across the full content
                            // width.
                            FGUI.DrawColor(new Rect(0, cursor.y, win.ContentWidth, 1), FGUIColors.LightGray);
                        }

                        // The final cursor height is the scrollable height. For example, padding
                        // 10 plus one 30-pixel header and two 23-pixel entries gives 86.
                        viewRect = new Rect(0, 0, win.ContentWidth, cursor.y);
                    });
                }
                else
                {
                    // Shown until the fetch callback has stored a changelog.
                    GUI.Label(tabler, "Загрузка...");
                }
            }

            if (State == InfoState.Credits)
            {
                ScrollPos = FGUI.ScrollView(viewr, ScrollPos, viewRect, (pos) =>
                {
                    var rows = new UserView.TableRow[]
                    {
                        new UserView.TableRow("<i>Сборка:</i>", "", ""),
                        new UserView.TableRow("Версия", $"{Global.BuildSettings?.VersionFull ?? "-"}", ""),
                        new UserView.TableRow("Версия сервера", $"{Global.ServerConfig?.BackendVersion ?? "-"}", ""), 
                        new UserView.TableRow("Версия сети", $"{App.NetworkProtocolVersion}", ""),
                        new UserView.TableRow("Версия движка", $"Unity {Application.unityVersion}", ""),
                        new UserView.TableRow("Целевая платформа", $"{Application.platform}", ""),
                        
                        new UserView.TableRow("", "", ""),
                        new UserView.TableRow("<i>Материалы третьих лиц:</i>", "", ""),

                        new UserView.TableRow($"Textures & models", $"CC-BY-4.0", ""),
                        new UserView.TableRow($"Music", $"Jason Shaw / CC-BY-4.0", ""),

                        new UserView.TableRow("", "", ""),
                        new UserView.TableRow("<i>Copyright:</i>", "", ""),

                        new UserView.TableRow($"Ivan Petrov © 2012-{DateTime.Now.Year}", $"", ""),
                        new UserView.TableRow($"https://author.example", "", ""),
                        new UserView.TableRow($"https://github.com/example-author", "", ""),

                        new UserView.TableRow("", "", ""),
                    };
                    viewRect = UserView.DrawTable(tabler, rows);
                });
            }
        });
    }
}
