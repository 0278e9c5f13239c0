/*
 * Holds the global prototype tables as static arrays that stay null until Initialize fills them,
 * and looks blocks up by ID. Initialize loads MissingTexture before building the object list
 * because ObjectPrototypes reads it while creating icon holders.
 */
using UnityEngine;

// Прототипы блоков, объектов, оружия и товаров магазина
public class Prototypes
{
	// Списки прототипов
	public static Texture MissingTexture;
	/// <summary>
	/// Every one of these arrays is null until Initialize runs; GetBlockByID guards against that
	/// for Blocks.
	/// </summary>
	public static BlockPrototype[] Blocks;
	public static ObjectPrototype[] Objects;
	public static WeaponPrototype[] Weapons;
	public static BlockShapePrototype[] BlockShapes;
	public static StoreItemPrototype[] StoreItems;
	
	// Инициализация
	public static void Initialize()
	{
		TimeMachine.Start("Prototypes.Initialize");
		
		// Missing texture
		MissingTexture = Resources.Load<Texture>("Textures/MissingTexture");
		
		// Получаем список прототипов предметов
		Blocks = BlockPrototypes.Get();
		Objects = ObjectPrototypes.Get();
		Weapons = WeaponPrototypes.Get();
		StoreItems = StorePrototypes.Get();
		
		// Array order follows this list, not the IDs: ID 9 comes second, and IDs 13 and 14 are
		// absent, so a shape's position is not its ID.
		BlockShapes = new BlockShapePrototype[]
		{
			new BlockShapePrototype(0,  "Куб",                	UIResources.BlockShape0), 
			new BlockShapePrototype(9,  "Три четверти",        	UIResources.BlockShape9),
			new BlockShapePrototype(1,  "Половина",     		UIResources.BlockShape1), 
			new BlockShapePrototype(2,  "Четверть",         	UIResources.BlockShape2), 
			new BlockShapePrototype(3,  "Пластина",          	UIResources.BlockShape3), 
			new BlockShapePrototype(4,  "Наклонный",      		UIResources.BlockShape4), 
			new BlockShapePrototype(5,  "Наклонный угловой", 	UIResources.BlockShape5), 
			new BlockShapePrototype(6,  "Ступеньки",         	UIResources.BlockShape6), 
			new BlockShapePrototype(7,  "Ступеньки угловые",  	UIResources.BlockShape7), 
			new BlockShapePrototype(8,  "Колонна",          	UIResources.BlockShape8),
			new BlockShapePrototype(10, "Рампа нижняя",    	 	UIResources.BlockShape10),
			new BlockShapePrototype(11, "Рампа верхняя",    	UIResources.BlockShape11),
			new BlockShapePrototype(12, "Цилиндр",          	UIResources.BlockShape12),
			new BlockShapePrototype(15, "Многоугольник",        UIResources.BlockShape15),
		};
		TimeMachine.Dump("Prototypes.Initialize");
	}
	
	// Получаем прототип блока по ID
	public static BlockPrototype GetBlockByID(int ID)
	{
		if (Blocks != null)
		{
			// Linear scan; if two blocks shared an ID, the first in the array would be returned.
			for (int i = 0; i < Blocks.Length; i++)
			{
				if (Blocks[i].ID == ID)
				{
					return Blocks[i];
				}
			}
		}
		// Reached both when no ID matches and when Initialize has not run, so callers cannot tell
		// these cases apart.
		return null;
	}
}
