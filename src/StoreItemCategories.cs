/// <summary>
/// Типы предметов в магазине
/// </summary>
public class StoreItemCategories
{
	/// <summary>
	/// IDs start at 0, so positions 0–4 in Categories equal IDs, with Other (255) at index 5. IDs
	/// overlap ItemCategories, where 1 means Natural rather than Blocks, so an ID alone does not
	/// show which set it came from.
	/// </summary>
	public static readonly ItemCategory All          = new ItemCategory(0,   "Все");
	public static readonly ItemCategory Blocks       = new ItemCategory(1,   "Блоки");
	public static readonly ItemCategory Objects      = new ItemCategory(2,   "Предметы");
    public static readonly ItemCategory Maps         = new ItemCategory(3,   "Карты");
    public static readonly ItemCategory Capabilities = new ItemCategory(4,   "Возможности");
	public static readonly ItemCategory Other        = new ItemCategory(255, "Разное");
	
	
	/// <summary>
	/// Массив всех категорий.
	/// </summary>
	public static readonly ItemCategory[] Categories = new ItemCategory[]
    {
        All, Blocks, Objects, Maps, Capabilities, Other,
    };
}
