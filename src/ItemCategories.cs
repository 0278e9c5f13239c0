/// <summary>
/// Типы предметов
/// </summary>
public class ItemCategories
{                                     
	/// <summary>
	/// Each category is a static readonly instance, and Categories below holds these same
	/// references. IDs 1 to 17 rise by one in declaration order and match positions 0 to 16 in
	/// Categories. For example, Natural sits at index 0 with ID 1, so for these entries the ID
	/// minus one gives the index.
	/// </summary>
	public static readonly ItemCategory Natural    = new ItemCategory(1,   "Природные");
	public static readonly ItemCategory Plants     = new ItemCategory(2,   "Растения");
	public static readonly ItemCategory Building   = new ItemCategory(3,   "Строительные");
	public static readonly ItemCategory Wallpapers = new ItemCategory(4,   "Обои");
	public static readonly ItemCategory Wood       = new ItemCategory(5,   "Деревянные");
	public static readonly ItemCategory Tiles      = new ItemCategory(6,   "Плитки");
	public static readonly ItemCategory Color      = new ItemCategory(7,   "Цветные");
	public static readonly ItemCategory Glass      = new ItemCategory(8,   "Стекло");
	public static readonly ItemCategory Glowing    = new ItemCategory(9,   "Светящиеся");
	public static readonly ItemCategory Furniture  = new ItemCategory(10,   "Мебель");
	public static readonly ItemCategory Interior   = new ItemCategory(11,   "Интерьер");
	public static readonly ItemCategory Exterior   = new ItemCategory(12,   "Улица");
	public static readonly ItemCategory Light      = new ItemCategory(13,   "Источники света");
	public static readonly ItemCategory Physical   = new ItemCategory(14,   "Физические");
	public static readonly ItemCategory Vehicles   = new ItemCategory(15,   "Транспорт");
	public static readonly ItemCategory Explosives = new ItemCategory(16,   "Взрывчатка");
	public static readonly ItemCategory Technical  = new ItemCategory(17,   "Технические");
	/// <summary>
	/// Other breaks that pattern: ID 255 sits at index 17, the last slot of Categories. Code that
	/// maps a category ID to its array position must therefore search Categories rather than
	/// subtract one.
	/// </summary>
	public static readonly ItemCategory Other      = new ItemCategory(255,  "Разное");
	
	/// <summary>
	/// Массив всех категорий.
	/// </summary>
	public static readonly ItemCategory[] Categories = new ItemCategory[]
    {
        Natural,   Plants,    Building, Wallpapers, Wood,   
        Tiles,     Color,     Glass,    Glowing,    Furniture,
		Interior,  Exterior,  Light,    Physical,   Vehicles,
		Explosives,Technical, Other,
    };
}
