/*
 * Builds the block catalogue as one array, each entry given an id, a display name, a text field
 * empty except for id 133, an ItemCategories value, a base texture from T and often a grouping
 * string such as "carpets". Chained calls finish entries that need more, and their results go
 * straight into the array: ids 166 to 177 get a GrassShape on BlockLayer.Grass with BehaveAs(0),
 * id 190 a RollCapShape on BlockLayer.Solid with BehaveAs(1), and ids 235 to 247 a light colour
 * plus two numbers. Per-face setters override the base texture; id 132 reuses textures 29 and 35,
 * and id 134 reuses 5.
 */
using UnityEngine;
using Forge;
using GeoEngine;
using GeoEngine.Shapes;

/// <summary>
/// The block catalogue is a static table. Get builds a fresh array with new prototype objects on
/// every call, so callers that need the same instances should cache the result.
/// </summary>
public class BlockPrototypes
{
    /// <summary>
    /// The array is built in source order, and that order is ascending by id. A caller that relies
    /// on the order, for example to show blocks in a menu, will see them in this sequence.
    /// </summary>
    public static BlockPrototype[] Get()
    {
        // T wraps every texture path in a DynamicResource whose fallback is
        // Prototypes.MissingTexture. A misspelt or absent path still yields a usable resource
        // rather than a null reference.
        DynamicResource<Texture> T(string path)
        {
            // Each call constructs a new DynamicResource, so a path named more than once gets a
            // separate object for each use. For example, "Blocks/189_top" is requested four times
            // across ids 189 and 190, and "Blocks/5" serves both id 5 and the faces of id 134.
            // Most paths follow "Blocks/<id>", but some entries use named paths instead: Glass0 to
            // Glass12, Light0 to Light11, Lava and Water. Id 190 also takes its base from
            // "Blocks/189_front". Because of these exceptions, a texture path cannot always be
            // derived from the id alone.
            return new DynamicResource<Texture>(path, Prototypes.MissingTexture);
        }

        // The table is ordered by id and the ids are not contiguous: 191, 221 to 234 and 248 to
        // 254 are never assigned. Any code that indexes an array by id must size it to the largest
        // id (255) rather than to the entry count.
        return new BlockPrototype[]
        {
            new BlockPrototype(1, "Трава", "", ItemCategories.Natural, T("Blocks/1")),
                new BlockPrototype(2, "Камень", "", ItemCategories.Natural, T("Blocks/2")),
                new BlockPrototype(3, "Земля", "", ItemCategories.Natural, T("Blocks/3")),
                new BlockPrototype(4, "Песок", "", ItemCategories.Natural, T("Blocks/4")),
                new BlockPrototype(5, "Доски", "", ItemCategories.Wood, T("Blocks/5")),
                new BlockPrototype(6, "Гравий", "", ItemCategories.Natural, T("Blocks/6")),
                new BlockPrototype(7, "Кирпичная кладка", "", ItemCategories.Building, T("Blocks/7")),
                new BlockPrototype(8, "Каменная кладка", "", ItemCategories.Building, T("Blocks/8")),
                new BlockPrototype(9, "Ствол дуба", "", ItemCategories.Wood, T("Blocks/9")).SetTopSideTexture(T("Blocks/9_top")).SetBottomSideTexture(T("Blocks/9_top")),
                new BlockPrototype(10, "Листва", "", ItemCategories.Natural, T("Blocks/10")),
                new BlockPrototype(11, "Горная порода", "", ItemCategories.Natural, T("Blocks/11")),
                new BlockPrototype(12, "Песчанниковая кладка", "", ItemCategories.Building, T("Blocks/12")),
                new BlockPrototype(13, "Асфальт", "", ItemCategories.Building, T("Blocks/13")),
                new BlockPrototype(14, "Укреплённые доски", "", ItemCategories.Wood, T("Blocks/14")),
                new BlockPrototype(15, "Красные кирпичи", "", ItemCategories.Building, T("Blocks/15")),
                new BlockPrototype(16, "Плитки", "", ItemCategories.Tiles, T("Blocks/16")),
                new BlockPrototype(17, "Плитки 2", "", ItemCategories.Tiles, T("Blocks/17")),
                new BlockPrototype(18, "Плитки 3", "", ItemCategories.Tiles, T("Blocks/18")),
                new BlockPrototype(19, "Плитки 4", "", ItemCategories.Tiles, T("Blocks/19")),
                new BlockPrototype(20, "Мраморная кладка", "", ItemCategories.Building, T("Blocks/20")),
                new BlockPrototype(21, "Сталь", "", ItemCategories.Building, T("Blocks/21")),
                new BlockPrototype(22, "Черные доски", "", ItemCategories.Wood, T("Blocks/22"), "wood_blocks_1"),
                new BlockPrototype(23, "Коричневые доски", "", ItemCategories.Wood, T("Blocks/23"), "wood_blocks_1"),
                new BlockPrototype(24, "Белые доски", "", ItemCategories.Wood, T("Blocks/24")),
                new BlockPrototype(25, "Бежевые доски", "", ItemCategories.Wood, T("Blocks/25")),
                new BlockPrototype(26, "Черный", "", ItemCategories.Color, T("Blocks/26"), "colors_blocks"),
                new BlockPrototype(27, "Серый", "", ItemCategories.Color, T("Blocks/27"), "colors_blocks"),
                new BlockPrototype(28, "Белый", "", ItemCategories.Color, T("Blocks/28"), "colors_blocks"),
                new BlockPrototype(29, "Красный", "", ItemCategories.Color, T("Blocks/29"), "colors_blocks"),
                new BlockPrototype(30, "Оранжевый", "", ItemCategories.Color, T("Blocks/30"), "colors_blocks"),
                new BlockPrototype(31, "Жёлтый", "", ItemCategories.Color, T("Blocks/31"), "colors_blocks"),
                new BlockPrototype(32, "Зелёный", "", ItemCategories.Color, T("Blocks/32"), "colors_blocks"),
                new BlockPrototype(33, "Голубой", "", ItemCategories.Color, T("Blocks/33"), "colors_blocks"),
                new BlockPrototype(34, "Синий", "", ItemCategories.Color, T("Blocks/34"), "colors_blocks"),
                new BlockPrototype(35, "Фиолетовый", "", ItemCategories.Color, T("Blocks/35"), "colors_blocks"),
                new BlockPrototype(36, "Розовый", "", ItemCategories.Color, T("Blocks/36"), "colors_blocks"),
                new BlockPrototype(37, "Коричневый", "", ItemCategories.Color, T("Blocks/37"), "colors_blocks"),
                new BlockPrototype(38, "Пурпурный", "", ItemCategories.Color, T("Blocks/38"), "colors_blocks"),
                new BlockPrototype(39, "Лазурный", "", ItemCategories.Color, T("Blocks/39"), "colors_blocks"),
                new BlockPrototype(40, "Светло-зелёный", "", ItemCategories.Color, T("Blocks/40"), "colors_blocks"),
                new BlockPrototype(41, "Глинный", "", ItemCategories.Color, T("Blocks/41"), "colors_blocks"),
                new BlockPrototype(42, "Белая кирпичная кладка", "", ItemCategories.Building, T("Blocks/42")),
                new BlockPrototype(43, "Узорчатая плитка", "", ItemCategories.Tiles, T("Blocks/43")),
                new BlockPrototype(44, "Плитка 'Зебра'", "", ItemCategories.Tiles, T("Blocks/44")),
                new BlockPrototype(45, "Плитки 5", "", ItemCategories.Tiles, T("Blocks/45")),
                new BlockPrototype(46, "Плитки 6", "", ItemCategories.Tiles, T("Blocks/46")),
                new BlockPrototype(47, "Обои", "", ItemCategories.Wallpapers, T("Blocks/47"), "build_blocks"),
                new BlockPrototype(48, "Обои 2", "", ItemCategories.Wallpapers, T("Blocks/48"), "build_blocks"),
                new BlockPrototype(49, "Обои 3", "", ItemCategories.Wallpapers, T("Blocks/49"), "build_blocks"),
                new BlockPrototype(50, "Обои 4", "", ItemCategories.Wallpapers, T("Blocks/50"), "build_blocks"),
                new BlockPrototype(51, "Клепаная сталь", "", ItemCategories.Building, T("Blocks/51")),
                new BlockPrototype(52, "Снег", "", ItemCategories.Natural, T("Blocks/52")),
                new BlockPrototype(53, "Ствол ореха", "", ItemCategories.Wood, T("Blocks/53"), "wood_blocks_1").SetTopSideTexture(T("Blocks/53_top")).SetBottomSideTexture(T("Blocks/53_top")),
                new BlockPrototype(54, "Ствол клёна", "", ItemCategories.Wood, T("Blocks/54"), "wood_blocks_1").SetTopSideTexture(T("Blocks/54_top")).SetBottomSideTexture(T("Blocks/54_top")),
                new BlockPrototype(55, "Ствол ивы", "", ItemCategories.Wood, T("Blocks/55"), "wood_blocks_1").SetTopSideTexture(T("Blocks/55_top")).SetBottomSideTexture(T("Blocks/55_top")),
                new BlockPrototype(56, "Ствол сосны", "", ItemCategories.Wood, T("Blocks/56"), "wood_blocks_1").SetTopSideTexture(T("Blocks/56_top")).SetBottomSideTexture(T("Blocks/56_top")),
                new BlockPrototype(57, "Ствол ели", "", ItemCategories.Wood, T("Blocks/57"), "wood_blocks_2").SetTopSideTexture(T("Blocks/57_top")).SetBottomSideTexture(T("Blocks/57_top")),
                new BlockPrototype(58, "Ствол берёзы", "", ItemCategories.Wood, T("Blocks/58"), "wood_blocks_2").SetTopSideTexture(T("Blocks/58_top")).SetBottomSideTexture(T("Blocks/58_top")),
                new BlockPrototype(59, "Доски 2", "", ItemCategories.Wood, T("Blocks/59"), "wood_blocks_1"),
                new BlockPrototype(60, "Доски 3", "", ItemCategories.Wood, T("Blocks/60"), "wood_blocks_1"),
                new BlockPrototype(61, "Доски 4", "", ItemCategories.Wood, T("Blocks/61"), "wood_blocks_1"),
                new BlockPrototype(62, "Доски 5", "", ItemCategories.Wood, T("Blocks/62"), "wood_blocks_2"),
                new BlockPrototype(63, "Доски 6", "", ItemCategories.Wood, T("Blocks/63"), "wood_blocks_2"),
                new BlockPrototype(64, "Деревянный пол", "", ItemCategories.Wood, T("Blocks/64"), "wood_blocks_2"),
                new BlockPrototype(65, "Деревянный пол 2", "", ItemCategories.Wood, T("Blocks/65"), "wood_blocks_2"),
                new BlockPrototype(66, "Деревянный пол 3", "", ItemCategories.Wood, T("Blocks/66"), "wood_blocks_2"),
                new BlockPrototype(67, "Деревянный пол 4", "", ItemCategories.Wood, T("Blocks/67"), "wood_blocks_1"),
                new BlockPrototype(68, "Деревянный ящик", "", ItemCategories.Wood, T("Blocks/68"), "wood_blocks_1"),
                new BlockPrototype(69, "Базальт", "", ItemCategories.Natural, T("Blocks/69"), "natural_blocks"),
                new BlockPrototype(70, "Замшелый базальт", "", ItemCategories.Natural, T("Blocks/70"), "natural_blocks"),
                new BlockPrototype(71, "Каменная брусчатка", "", ItemCategories.Tiles, T("Blocks/71")),
                new BlockPrototype(72, "Каменная брусчатка 2", "", ItemCategories.Tiles, T("Blocks/72"), "tiles_blocks"),
                new BlockPrototype(73, "Галька", "", ItemCategories.Natural, T("Blocks/73"), "natural_blocks"),
                new BlockPrototype(74, "Мраморная кладка", "", ItemCategories.Building, T("Blocks/74")),
                new BlockPrototype(75, "Кладка известняка", "", ItemCategories.Building, T("Blocks/75"), "build_blocks"),
                new BlockPrototype(76, "Базальтовая кладка", "", ItemCategories.Building, T("Blocks/76"), "build_blocks"),
                new BlockPrototype(77, "Замшелая базальтовая кладка", "", ItemCategories.Building, T("Blocks/77"), "build_blocks"),
                new BlockPrototype(78, "Разбитая базальтовая кладка", "", ItemCategories.Building, T("Blocks/78"), "build_blocks"),
                new BlockPrototype(79, "Песчанник", "", ItemCategories.Natural, T("Blocks/79"), "natural_blocks"),
                new BlockPrototype(80, "Плитки 7", "", ItemCategories.Tiles, T("Blocks/80"), "tiles_blocks"),
                new BlockPrototype(81, "Плитки 8", "", ItemCategories.Tiles, T("Blocks/81"), "tiles_blocks"),
                new BlockPrototype(82, "Плитки 9", "", ItemCategories.Tiles, T("Blocks/82"), "tiles_blocks"),
                new BlockPrototype(83, "Плитки 10", "", ItemCategories.Tiles, T("Blocks/83"), "tiles_blocks"),
                new BlockPrototype(84, "Плитки 11", "", ItemCategories.Tiles, T("Blocks/84"), "tiles_blocks"),
                new BlockPrototype(85, "Плитки 12", "", ItemCategories.Tiles, T("Blocks/85"), "tiles_blocks"),
                new BlockPrototype(86, "Плитки 13", "", ItemCategories.Tiles, T("Blocks/86"), "tiles_blocks"),
                new BlockPrototype(87, "Плитки 14", "", ItemCategories.Tiles, T("Blocks/87"), "tiles_blocks"),
                new BlockPrototype(88, "Плитки 15", "", ItemCategories.Tiles, T("Blocks/88"), "tiles_blocks"),
                new BlockPrototype(89, "Плитки 16", "", ItemCategories.Tiles, T("Blocks/89"), "tiles_blocks"),
                new BlockPrototype(90, "Плитки 17", "", ItemCategories.Tiles, T("Blocks/90"), "tiles_blocks"),
                new BlockPrototype(91, "Плитки 18", "", ItemCategories.Tiles, T("Blocks/91"), "tiles_blocks"),
                new BlockPrototype(92, "Плитки 19", "", ItemCategories.Tiles, T("Blocks/92"), "tiles_blocks"),
                new BlockPrototype(93, "Плитки 20", "", ItemCategories.Tiles, T("Blocks/93"), "tiles_blocks"),
                new BlockPrototype(94, "Плитки 21", "", ItemCategories.Tiles, T("Blocks/94"), "tiles_blocks"),
                new BlockPrototype(95, "Плитки 22", "", ItemCategories.Tiles, T("Blocks/95"), "tiles_blocks"),
                new BlockPrototype(96, "Плитки 23", "", ItemCategories.Tiles, T("Blocks/96"), "tiles_blocks"),
                new BlockPrototype(97, "Плитки 24", "", ItemCategories.Tiles, T("Blocks/97"), "tiles_blocks"),
                new BlockPrototype(98, "Плитки 25", "", ItemCategories.Tiles, T("Blocks/98"), "tiles_blocks"),
                new BlockPrototype(99, "Стальные листы", "", ItemCategories.Building, T("Blocks/99"), "build_blocks"),
                new BlockPrototype(100, "Плитки 26", "", ItemCategories.Tiles, T("Blocks/100"), "tiles_blocks"),
                new BlockPrototype(101, "Плитки 27", "", ItemCategories.Tiles, T("Blocks/101"), "tiles_blocks"),
                new BlockPrototype(102, "Армированный камень", "", ItemCategories.Building, T("Blocks/102"), "build_blocks"),
                new BlockPrototype(103, "Тёмный асфальт", "", ItemCategories.Building, T("Blocks/103")),
                new BlockPrototype(104, "Изумрудный блок", "", ItemCategories.Other, T("Blocks/104")),
                new BlockPrototype(105, "Аметистовый блок", "", ItemCategories.Other, T("Blocks/105")),
                new BlockPrototype(106, "Гранит", "", ItemCategories.Natural, T("Blocks/106"), "natural_blocks"),
                new BlockPrototype(107, "Шерстяной ковёр", "", ItemCategories.Other, T("Blocks/107")),
                new BlockPrototype(108, "Обои 5", "", ItemCategories.Wallpapers, T("Blocks/108"), "build_blocks"),
                new BlockPrototype(109, "Обои 6", "", ItemCategories.Wallpapers, T("Blocks/109"), "build_blocks"),
                new BlockPrototype(110, "Доски 7", "", ItemCategories.Wood, T("Blocks/110"), "wood_blocks_2"),
                new BlockPrototype(111, "Доски 8", "", ItemCategories.Wood, T("Blocks/111"), "wood_blocks_2"),
                new BlockPrototype(112, "Лава", "", ItemCategories.Natural, T("Blocks/112"), "natural_blocks"),
                new BlockPrototype(113, "Лёд", "", ItemCategories.Natural, T("Blocks/113"), "natural_blocks"),
                new BlockPrototype(114, "Мрамор", "", ItemCategories.Natural, T("Blocks/114"), "natural_blocks"),
                new BlockPrototype(115, "Гранитная плита", "", ItemCategories.Tiles, T("Blocks/115"), "tiles_blocks"),
                new BlockPrototype(116, "Хвоя", "", ItemCategories.Natural, T("Blocks/116"), "natural_blocks"),
                new BlockPrototype(117, "Ромашки", "", ItemCategories.Natural, T("Blocks/117"), "natural_blocks"),
                new BlockPrototype(118, "Цветочный куст", "", ItemCategories.Natural, T("Blocks/118"), "natural_blocks"),
                new BlockPrototype(119, "Цветочный куст 2", "", ItemCategories.Natural, T("Blocks/119"), "natural_blocks"),
                new BlockPrototype(120, "Кактус", "", ItemCategories.Natural, T("Blocks/120"), "natural_blocks").SetTopSideTexture(T("Blocks/120_top")).SetBottomSideTexture(T("Blocks/120_top")),
                new BlockPrototype(121, "Камни в траве", "", ItemCategories.Natural, T("Blocks/121"), "natural_blocks"),
                new BlockPrototype(122, "Камни в траве 2", "", ItemCategories.Natural, T("Blocks/122"), "natural_blocks"),
                new BlockPrototype(123, "Светлый мрамор", "", ItemCategories.Building, T("Blocks/123"), "build_blocks"),
                new BlockPrototype(124, "Серый мрамор", "", ItemCategories.Building, T("Blocks/124"), "build_blocks"),
                new BlockPrototype(125, "Желтый мрамор", "", ItemCategories.Building, T("Blocks/125"), "build_blocks"),
                new BlockPrototype(126, "Красный мрамор", "", ItemCategories.Building, T("Blocks/126"), "build_blocks"),
                new BlockPrototype(127, "Сено", "", ItemCategories.Natural, T("Blocks/127"), "natural_blocks"),
                new BlockPrototype(128, "Пыльная догога", "", ItemCategories.Natural, T("Blocks/128"), "natural_blocks"),
                new BlockPrototype(129, "Засохшая грязь", "", ItemCategories.Natural, T("Blocks/129"), "natural_blocks"),
                new BlockPrototype(130, "Ровный красный кирпич", "", ItemCategories.Building, T("Blocks/130"), "build_blocks"),
                new BlockPrototype(131, "Мраморная плитка", "", ItemCategories.Tiles, T("Blocks/131"), "tiles_blocks"),
                new BlockPrototype(132, "Радуга", "", ItemCategories.Color, T("Blocks/132"), "colors_blocks").SetTopSideTexture(T("Blocks/29")).SetBottomSideTexture(T("Blocks/35")),

                new BlockPrototype(133, "Разносторонний блок", "[TECH DEMO]", ItemCategories.Building, T("Blocks/133"))
                    .SetTopSideTexture(T("Blocks/133_top"))
                    .SetBottomSideTexture(T("Blocks/133_bottom"))
                    .SetFrontSideTexture(T("Blocks/133_front"))
                    .SetBackSideTexture(T("Blocks/133_back"))
                    .SetLeftSideTexture(T("Blocks/133_left"))
                    .SetRightSideTexture(T("Blocks/133_right")),

                new BlockPrototype(134, "Книжная полка", "", ItemCategories.Wood, T("Blocks/134"))
                    .SetTopSideTexture(T("Blocks/5"))
                    .SetBottomSideTexture(T("Blocks/5")),

                new BlockPrototype(135, "Обои 8", "", ItemCategories.Wallpapers, T("Blocks/135"), "wallpapers"),
                new BlockPrototype(136, "Обои 9", "", ItemCategories.Wallpapers, T("Blocks/136"), "wallpapers"),
                new BlockPrototype(137, "Обои 10", "", ItemCategories.Wallpapers, T("Blocks/137"), "wallpapers"),
                new BlockPrototype(138, "Обои 11", "", ItemCategories.Wallpapers, T("Blocks/138"), "wallpapers"),
                new BlockPrototype(139, "Обои 12", "", ItemCategories.Wallpapers, T("Blocks/139"), "wallpapers"),
                new BlockPrototype(140, "Обои 13", "", ItemCategories.Wallpapers, T("Blocks/140"), "wallpapers"),
                new BlockPrototype(141, "Обои 14", "", ItemCategories.Wallpapers, T("Blocks/141"), "wallpapers"),
                new BlockPrototype(142, "Обои 15", "", ItemCategories.Wallpapers, T("Blocks/142"), "wallpapers"),
                new BlockPrototype(143, "Обои 16", "", ItemCategories.Wallpapers, T("Blocks/143"), "wallpapers"),
                new BlockPrototype(144, "Обои 17", "", ItemCategories.Wallpapers, T("Blocks/144"), "wallpapers"),
                new BlockPrototype(145, "Обои 18", "", ItemCategories.Wallpapers, T("Blocks/145"), "wallpapers"),
                new BlockPrototype(146, "Обои 19", "", ItemCategories.Wallpapers, T("Blocks/146"), "wallpapers"),
                new BlockPrototype(147, "Обои 20", "", ItemCategories.Wallpapers, T("Blocks/147"), "wallpapers"),
                new BlockPrototype(148, "Обои 21", "", ItemCategories.Wallpapers, T("Blocks/148"), "wallpapers"),
                new BlockPrototype(149, "Обои 22", "", ItemCategories.Wallpapers, T("Blocks/149"), "wallpapers"),
                new BlockPrototype(150, "Обои 23", "", ItemCategories.Wallpapers, T("Blocks/150"), "wallpapers"),
                new BlockPrototype(151, "Обои 24", "", ItemCategories.Wallpapers, T("Blocks/151"), "wallpapers"),

                new BlockPrototype(152, "Ковер (зебра)", "", ItemCategories.Wallpapers, T("Blocks/152"), "carpets"),
                new BlockPrototype(153, "Ковер (темная зебра)", "", ItemCategories.Wallpapers, T("Blocks/153"), "carpets"),
                new BlockPrototype(154, "Ковер (полосатый)", "", ItemCategories.Wallpapers, T("Blocks/154"), "carpets"),
                new BlockPrototype(155, "Ковер (жираф)", "", ItemCategories.Wallpapers, T("Blocks/155"), "carpets"),
                new BlockPrototype(156, "Ковер (гепард)", "", ItemCategories.Wallpapers, T("Blocks/156"), "carpets"),
                new BlockPrototype(157, "Ковер (леопард)", "", ItemCategories.Wallpapers, T("Blocks/157"), "carpets"),
                new BlockPrototype(158, "Ковер (тигр)", "", ItemCategories.Wallpapers, T("Blocks/158"), "carpets"),
                new BlockPrototype(159, "Ковер (снежный леопард)", "", ItemCategories.Wallpapers, T("Blocks/159"), "carpets"),
                new BlockPrototype(160, "Ковер (ангольский жираф)", "", ItemCategories.Wallpapers, T("Blocks/160"), "carpets"),
                new BlockPrototype(161, "Ковер (бурый медведь)", "", ItemCategories.Wallpapers, T("Blocks/161"), "carpets"),
                new BlockPrototype(162, "Ковер (медведь-метис)", "", ItemCategories.Wallpapers, T("Blocks/162"), "carpets"),
                new BlockPrototype(163, "Ковер (арктический медведь)", "", ItemCategories.Wallpapers, T("Blocks/163"), "carpets"),
                new BlockPrototype(164, "Ковер (лисица)", "", ItemCategories.Wallpapers, T("Blocks/164"), "carpets"),
                new BlockPrototype(165, "Ковер (волк)", "", ItemCategories.Wallpapers, T("Blocks/165"), "carpets"),
                new BlockPrototype(166, "Высокая трава", "", ItemCategories.Plants, T("Blocks/166"))
                    .UseShape<GrassShape>(BlockLayer.Grass).BehaveAs(0),
                new BlockPrototype(167, "Папоротник", "", ItemCategories.Plants, T("Blocks/167"))
                    .UseShape<GrassShape>(BlockLayer.Grass).BehaveAs(0),
                new BlockPrototype(168, "Сухой куст", "", ItemCategories.Plants, T("Blocks/168"))
                    .UseShape<GrassShape>(BlockLayer.Grass).BehaveAs(0),
                new BlockPrototype(169, "Розовые розы", "", ItemCategories.Plants, T("Blocks/169"), "plants")
                    .UseShape<GrassShape>(BlockLayer.Grass).BehaveAs(0),
                new BlockPrototype(170, "Алые розы", "", ItemCategories.Plants, T("Blocks/170"), "plants")
                    .UseShape<GrassShape>(BlockLayer.Grass).BehaveAs(0),
                new BlockPrototype(171, "Какие-то цветы", "", ItemCategories.Plants, T("Blocks/171"), "plants")
                    .UseShape<GrassShape>(BlockLayer.Grass).BehaveAs(0),
                new BlockPrototype(172, "Подсолнух", "", ItemCategories.Plants, T("Blocks/172"), "plants")
                    .UseShape<GrassShape>(BlockLayer.Grass).BehaveAs(0),
                new BlockPrototype(173, "Роза", "", ItemCategories.Plants, T("Blocks/173"), "plants")
                    .UseShape<GrassShape>(BlockLayer.Grass).BehaveAs(0),
                new BlockPrototype(174, "Тюльпаны", "", ItemCategories.Plants, T("Blocks/174"), "plants")
                    .UseShape<GrassShape>(BlockLayer.Grass).BehaveAs(0),
                new BlockPrototype(175, "Мак", "", ItemCategories.Plants, T("Blocks/175"), "plants")
                    .UseShape<GrassShape>(BlockLayer.Grass).BehaveAs(0),
                new BlockPrototype(176, "Ромашка", "", ItemCategories.Plants, T("Blocks/176"), "plants")
                    .UseShape<GrassShape>(BlockLayer.Grass).BehaveAs(0),
                new BlockPrototype(177, "Мухомор", "", ItemCategories.Plants, T("Blocks/177"), "plants")
                    .UseShape<GrassShape>(BlockLayer.Grass).BehaveAs(0),

                new BlockPrototype(178, "Черепица черная", "", ItemCategories.Building, T("Blocks/178"), "roofs"),
                new BlockPrototype(179, "Черепица коричневая", "", ItemCategories.Building, T("Blocks/179"), "roofs"),
                new BlockPrototype(180, "Черепица красная", "", ItemCategories.Building, T("Blocks/180"), "roofs"),
                new BlockPrototype(181, "Черепица синяя", "", ItemCategories.Building, T("Blocks/181"), "roofs"),
                new BlockPrototype(182, "Черепица оранжевая", "", ItemCategories.Building, T("Blocks/182"), "roofs"),

                new BlockPrototype(183, "Киприч красный", "", ItemCategories.Building, T("Blocks/183"), "color_bricks"),
                new BlockPrototype(184, "Кирпич оранжевый", "", ItemCategories.Building, T("Blocks/184"), "color_bricks"),
                new BlockPrototype(185, "Кирпич желтый", "", ItemCategories.Building, T("Blocks/185"), "color_bricks"),
                new BlockPrototype(186, "Кирпич зеленый", "", ItemCategories.Building, T("Blocks/186"), "color_bricks"),
                new BlockPrototype(187, "Кирпич синий", "", ItemCategories.Building, T("Blocks/187"), "color_bricks"),
                new BlockPrototype(188, "Кирпич черный", "", ItemCategories.Building, T("Blocks/188"), "color_bricks"),

                new BlockPrototype(189, "Колонна", "", ItemCategories.Building, T("Blocks/189"))
                    .SetTopSideTexture(T("Blocks/189_top"))
                    .SetBottomSideTexture(T("Blocks/189_top")),

                new BlockPrototype(190, "Колонна (капитель)", "", ItemCategories.Building, T("Blocks/189_front"))
                    .UseShape<RollCapShape>(BlockLayer.Solid).BehaveAs(1)
                    .SetTopSideTexture(T("Blocks/189_top"))
                    .SetBottomSideTexture(T("Blocks/189_top"))
                    .SetFrontSideTexture(T("Blocks/189_front"))
                    .SetBackSideTexture(T("Blocks/189_front"))
                    .SetRightSideTexture(T("Blocks/189_right"))
                    .SetLeftSideTexture(T("Blocks/189_right")),

                new BlockPrototype(192, "Слекло", "", ItemCategories.Glass, T("Blocks/Glass0")),
                new BlockPrototype(193, "Белое стекло", "", ItemCategories.Glass, T("Blocks/Glass1"), "glass_blocks"),
                new BlockPrototype(194, "Черное стекло", "", ItemCategories.Glass, T("Blocks/Glass2"), "glass_blocks"),
                new BlockPrototype(195, "Красное стекло", "", ItemCategories.Glass, T("Blocks/Glass3"), "glass_blocks"),
                new BlockPrototype(196, "Оранжевое стекло", "", ItemCategories.Glass, T("Blocks/Glass4"), "glass_blocks"),
                new BlockPrototype(197, "Желктое стекло", "", ItemCategories.Glass, T("Blocks/Glass5"), "glass_blocks"),
                new BlockPrototype(198, "Зеленое стекло", "", ItemCategories.Glass, T("Blocks/Glass6"), "glass_blocks"),
                new BlockPrototype(199, "Голубое стекло", "", ItemCategories.Glass, T("Blocks/Glass7"), "glass_blocks"),
                new BlockPrototype(200, "Синее стекло", "", ItemCategories.Glass, T("Blocks/Glass8"), "glass_blocks"),
                new BlockPrototype(201, "Фиолетовое стекло", "", ItemCategories.Glass, T("Blocks/Glass9"), "glass_blocks"),
                new BlockPrototype(202, "Розовое стекло", "", ItemCategories.Glass, T("Blocks/Glass10"), "glass_blocks"),

                new BlockPrototype(203, "Железная решетка", "", ItemCategories.Glass, T("Blocks/203")),
                new BlockPrototype(204, "Жёлтое витражное стекло", "", ItemCategories.Glass, T("Blocks/Glass11"), "glass_blocks"),
                new BlockPrototype(205, "Разноцветное витражное стекло", "", ItemCategories.Glass, T("Blocks/Glass12"), "glass_blocks"),

                new BlockPrototype(206, "Прозрачный лёд", "", ItemCategories.Natural, T("Blocks/206")),

                new BlockPrototype(207, "Ржавая решетка", "", ItemCategories.Glass, T("Blocks/207"), "sharps"),
                new BlockPrototype(208, "Решетка-рабица", "", ItemCategories.Glass, T("Blocks/208"), "sharps"),
                new BlockPrototype(209, "Деревянная решетка #1", "", ItemCategories.Glass, T("Blocks/209"), "sharps"),
                new BlockPrototype(210, "Деревянная решетка #2", "", ItemCategories.Glass, T("Blocks/210"), "sharps"),
                new BlockPrototype(211, "Деревянная решетка #3", "", ItemCategories.Glass, T("Blocks/211"), "sharps"),
                new BlockPrototype(212, "Деревянная решетка #4", "", ItemCategories.Glass, T("Blocks/212"), "sharps"),
                new BlockPrototype(213, "Деревянная решетка #5", "", ItemCategories.Glass, T("Blocks/213"), "sharps"),
                new BlockPrototype(214, "Деревянная решетка #6", "", ItemCategories.Glass, T("Blocks/214"), "sharps"),
                new BlockPrototype(215, "Деревянная решетка #7", "", ItemCategories.Glass, T("Blocks/215"), "sharps"),
                new BlockPrototype(216, "Деревянная решетка #8", "", ItemCategories.Glass, T("Blocks/216"), "sharps"),
                new BlockPrototype(217, "Деревянная решетка #9", "", ItemCategories.Glass, T("Blocks/217"), "sharps"),
                new BlockPrototype(218, "Деревянная решетка #10", "", ItemCategories.Glass, T("Blocks/218"), "sharps"),
                new BlockPrototype(219, "Деревянная решетка #11", "", ItemCategories.Glass, T("Blocks/219"), "sharps"),
                new BlockPrototype(220, "Деревянная решетка #12", "", ItemCategories.Glass, T("Blocks/220"), "sharps"),

                new BlockPrototype(235, "Светящийся: Белый", "", ItemCategories.Glowing, T("Blocks/Light0")).UseLight(Color.white, 10, 1),
                new BlockPrototype(236, "Светящийся: Красный", "", ItemCategories.Glowing, T("Blocks/Light1")).UseLight(Color.red, 10, 1),
                new BlockPrototype(237, "Светящийся: Оранжевый", "", ItemCategories.Glowing, T("Blocks/Light2")).UseLight(new Color(1, 0.5f, 0), 10, 1),
                new BlockPrototype(238, "Светящийся: Желтый", "", ItemCategories.Glowing, T("Blocks/Light3")).UseLight(Color.yellow, 10, 1),
                new BlockPrototype(239, "Светящийся: Зеленый", "", ItemCategories.Glowing, T("Blocks/Light4")).UseLight(Color.green, 10, 1),
                new BlockPrototype(240, "Светящийся: Голубой", "", ItemCategories.Glowing, T("Blocks/Light5")).UseLight(Color.cyan, 10, 1),
                new BlockPrototype(241, "Светящийся: Синий", "", ItemCategories.Glowing, T("Blocks/Light6")).UseLight(Color.blue, 10, 1),
                new BlockPrototype(242, "Светящийся: Фиолетовый", "", ItemCategories.Glowing, T("Blocks/Light7")).UseLight(new Color(1, 0, 1), 10, 1),
                new BlockPrototype(243, "Светящийся: Розовый", "", ItemCategories.Glowing, T("Blocks/Light8")).UseLight(new Color(1, 0, 0.5f), 10, 1),
                new BlockPrototype(244, "Светящийся: Серый", "", ItemCategories.Glowing, T("Blocks/Light9")).UseLight(Color.gray, 10, 1),
                new BlockPrototype(245, "Светящийся: Черный", "", ItemCategories.Glowing, T("Blocks/Light10")).UseLight(Color.gray, 2, 1),

                new BlockPrototype(246, "Магма", "", ItemCategories.Natural, T("Blocks/Lava")).UseLight(new Color(1, 0.5f, 0), 5, 1),
                new BlockPrototype(247, "Светящийся: Коричневый", "", ItemCategories.Glowing, T("Blocks/Light11")).UseLight(new Color(0.4f, 0.26f, 0.12f), 2, 1),

                new BlockPrototype(255, "Вода", "", ItemCategories.Natural, T("Blocks/Water")),
		};
    }
}
