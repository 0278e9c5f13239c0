/*
 * Builds the catalogue of placeable object prototypes. Each entry has an ID, a display name, an
 * empty description, a category, an icon and a prefab, with the icon and prefab wrapped in
 * Forge.DynamicResource holders made by T and P. Some entries also get a click handler, a boolean
 * and a trailing string. Each handler fetches one controller component from the clicked GameObject
 * and calls a single method on it. T reads Prototypes.MissingTexture at the moment Get runs, so
 * Prototypes.Initialize loads that texture first. DefaultPrefab is loaded once, when this class is
 * first initialised, and shared by every prefab holder.
 */
using UnityEngine;

/// <summary>
/// Объекты
/// </summary>
public class ObjectPrototypes
{
	/// <summary>
	/// Static readonly, so Resources.Load runs a single time, before ObjectPrototypes is first
	/// used; Resources.Load is a Unity main-thread call, so the class should first be touched from
	/// the main thread. If no asset exists at that Resources path, Resources.Load yields null, and
	/// P then passes null as the second argument of every prefab holder.
	/// </summary>
	private static readonly GameObject DefaultPrefab = Resources.Load<GameObject>("Objects/Default");
	
	/// <summary>
	/// Allocates a new array on every call, so each call also creates fresh DynamicResource holders
	/// for all 91 entries. Prototypes.Initialize calls it once and keeps the result in
	/// Prototypes.Objects. The constructor is used in three shapes: six arguments (only Grass, ID
	/// 19), seven with a trailing string, and nine with a handler, a bool and a string.
	/// </summary>
	public static ObjectPrototype[] Get()
	{
		// IDs run from 1 to 91 in array order with no gaps, so index i holds ID i+1; for example,
		// index 53 is ID 54, the coloured lamp. Appending with the next ID keeps that, while
		// inserting or removing in the middle shifts every later position. Among handler entries
		// the bool is true only for signs (39–44, 48–53), the coloured lamp (54), explosives
		// (66–68) and the flag (88). The window with ID 34 is the only window given a handler, and
		// it reuses DoorEvent.
		ObjectPrototype[] ObjectPrototypeList = new ObjectPrototype[]
		{
			new ObjectPrototype(1, "Кровать", "", ItemCategories.Furniture, 
				T("Objects/Icons/BedObj"),
				P("Objects/Prefabs/BedObj/BedObj"), "furniture"),
			new ObjectPrototype(2, "Кровать 2", "", ItemCategories.Furniture, 
				T("Objects/Icons/Bed2Obj"),
				P("Objects/Prefabs/BedObj/Bed2Obj"), "furniture"),
			new ObjectPrototype(3, "Тумбочка", "", ItemCategories.Furniture, 
				T("Objects/Icons/BedtableObj"),
				P("Objects/Prefabs/BedtableObj/BedtableObj"), "furniture"),
			new ObjectPrototype(4, "Тумбочка 2", "", ItemCategories.Furniture, 
				T("Objects/Icons/Bedtable2Obj"),
				P("Objects/Prefabs/BedtableObj/Bedtable2Obj"), "furniture"),
			new ObjectPrototype(5, "Стул", "", ItemCategories.Furniture, 
				T("Objects/Icons/ChairObj"),
				P("Objects/Prefabs/ChairObj/ChairObj"), "furniture"),
			new ObjectPrototype(6, "Стул 2", "", ItemCategories.Furniture, 
				T("Objects/Icons/Chair2Obj"),
				P("Objects/Prefabs/ChairObj/Chair2Obj"), "furniture"),
			new ObjectPrototype(7, "Шкаф", "", ItemCategories.Furniture, 
				T("Objects/Icons/CupboardObj"),
				P("Objects/Prefabs/CupboardObj/CupboardObj"), "furniture"),
			new ObjectPrototype(8, "Шкаф 2", "", ItemCategories.Furniture, 
				T("Objects/Icons/Cupboard2Obj"),
				P("Objects/Prefabs/CupboardObj/Cupboard2Obj"), "furniture"),
			new ObjectPrototype(9, "Дверь", "", ItemCategories.Building, 
				T("Objects/Icons/DoorObj"),
				P("Objects/Prefabs/DoorObj/DoorObj"), DoorEvent, false, ""),
			new ObjectPrototype(10, "Дверь 2", "", ItemCategories.Building, 
				T("Objects/Icons/Door2Obj"),
				P("Objects/Prefabs/DoorObj/Door2Obj"), DoorEvent, false, "doors"),
			new ObjectPrototype(11, "Дверь 3", "", ItemCategories.Building, 
				T("Objects/Icons/Door3Obj"),
				P("Objects/Prefabs/DoorObj/Door3Obj"), DoorEvent, false, "doors"),
			new ObjectPrototype(12, "Дверь 4", "", ItemCategories.Building, 
				T("Objects/Icons/Door4Obj"),
				P("Objects/Prefabs/DoorObj/Door4Obj"), DoorEvent, false, "doors"),
			new ObjectPrototype(13, "Дверь 5", "", ItemCategories.Building, 
				T("Objects/Icons/Door5Obj"),
				P("Objects/Prefabs/DoorObj/Door5Obj"), DoorEvent, false, "doors"),
			new ObjectPrototype(14, "Дверь 6", "", ItemCategories.Building, 
				T("Objects/Icons/Door6Obj"),
				P("Objects/Prefabs/DoorObj/Door6Obj"), DoorEvent, false, "doors"),
			new ObjectPrototype(15, "Подарок", "", ItemCategories.Other, 
				T("Objects/Icons/Gift1Obj"),
				P("Objects/Prefabs/NewYear/Gift1Obj"), "new_year"),
			new ObjectPrototype(16, "Подарок 2", "", ItemCategories.Other, 
				T("Objects/Icons/Gift2Obj"),
				P("Objects/Prefabs/NewYear/Gift2Obj"), "new_year"),
			new ObjectPrototype(17, "Подарок 3", "", ItemCategories.Other, 
				T("Objects/Icons/Gift3Obj"),
				P("Objects/Prefabs/NewYear/Gift3Obj"), "new_year"),
			new ObjectPrototype(18, "Подарок 4", "", ItemCategories.Other, 
				T("Objects/Icons/Gift4Obj"),
				P("Objects/Prefabs/NewYear/Gift4Obj"), "new_year"),
			new ObjectPrototype(19, "Трава", "", ItemCategories.Natural, 
				T("Objects/Icons/GrassObj"),
				P("Objects/Prefabs/GrassObj/GrassObj")),
			new ObjectPrototype(20, "Лампа", "", ItemCategories.Light, 
				T("Objects/Icons/LightObj"),
				P("Objects/Prefabs/LightObj/LightObj"), LightEvent, false, ""),
			new ObjectPrototype(21, "Лампа 2", "", ItemCategories.Light, 
				T("Objects/Icons/Light2Obj"),
				P("Objects/Prefabs/LightObj/Light2Obj"), LightEvent, false, ""),
			new ObjectPrototype(22, "Лампа 3", "", ItemCategories.Light, 
				T("Objects/Icons/Light3Obj"),
				P("Objects/Prefabs/LightObj/Light3Obj"), LightEvent, false, ""),
			new ObjectPrototype(23, "Ограда", "", ItemCategories.Building, 
				T("Objects/Icons/RailingObj"),
				P("Objects/Prefabs/RailingObj/RailingObj"), ""),
			new ObjectPrototype(24, "Ограда 2", "", ItemCategories.Building, 
				T("Objects/Icons/Railing2Obj"),
				P("Objects/Prefabs/RailingObj/Railing2Obj"), ""),
			new ObjectPrototype(25, "Полка", "", ItemCategories.Furniture, 
				T("Objects/Icons/ShelfObj"),
				P("Objects/Prefabs/ShelfObj/ShelfObj"), ""),
			new ObjectPrototype(26, "Снеговик", "", ItemCategories.Other, 
				T("Objects/Icons/SnowmanObj"),
				P("Objects/Prefabs/NewYear/SnowmanObj"), "new_year"),
			new ObjectPrototype(27, "Стол", "", ItemCategories.Furniture, 
				T("Objects/Icons/TableObj"),
				P("Objects/Prefabs/TableObj/TableObj"), ""),
			new ObjectPrototype(28, "Стол 2", "", ItemCategories.Furniture, 
				T("Objects/Icons/Table2Obj"),
				P("Objects/Prefabs/TableObj/Table2Obj"), "furniture"),
			new ObjectPrototype(29, "Дерево", "", ItemCategories.Natural, 
				T("Objects/Icons/TreeObj"),
				P("Objects/Prefabs/TreeObj/TreeObj"), ""),
			new ObjectPrototype(30, "Дерево 2", "", ItemCategories.Natural, 
				T("Objects/Icons/Tree2Obj"),
				P("Objects/Prefabs/TreeObj/Tree2Obj"), ""),
			new ObjectPrototype(31, "Дерево 3", "", ItemCategories.Natural, 
				T("Objects/Icons/Tree3Obj"),
				P("Objects/Prefabs/TreeObj/Tree3Obj"), "new_year"),
			new ObjectPrototype(32, "Дерево 4", "", ItemCategories.Natural, 
				T("Objects/Icons/Tree4Obj"),
				P("Objects/Prefabs/TreeObj/Tree4Obj"), ""),
			new ObjectPrototype(33, "Дерево 5", "", ItemCategories.Natural, 
				T("Objects/Icons/Tree5Obj"),
				P("Objects/Prefabs/TreeObj/Tree5Obj"), ""),
			new ObjectPrototype(34, "Окно", "", ItemCategories.Building, 
				T("Objects/Icons/WindowObj"),
				P("Objects/Prefabs/WindowObj/WindowObj"), DoorEvent, false, ""),
			new ObjectPrototype(35, "Металлическое окно", "", ItemCategories.Building, 
				T("Objects/Icons/Window2Obj"),
				P("Objects/Prefabs/WindowObj/Window2Obj"), "windows"),
			new ObjectPrototype(36, "Среднее металлическое окно", "", ItemCategories.Building, 
				T("Objects/Icons/Window3Obj"),
				P("Objects/Prefabs/WindowObj/Window3Obj"), "windows"),
			new ObjectPrototype(37, "Большое металлическое окно", "", ItemCategories.Building, 
				T("Objects/Icons/Window4Obj"),
				P("Objects/Prefabs/WindowObj/Window4Obj"), "windows"),
			new ObjectPrototype(38, "Уточка", "", ItemCategories.Other, 
				T("Objects/Icons/DuckObj"),
				P("Objects/Prefabs/DuckObj/DuckObj"), DuckEvent, false, ""),
			new ObjectPrototype(39, "Табличка", "", ItemCategories.Other, 
				T("Objects/Icons/SignObj"),
				P("Objects/Prefabs/SignObj/SignObj"), SignEvent, true, "signs"),
			new ObjectPrototype(40, "Табличка 2", "", ItemCategories.Other, 
				T("Objects/Icons/Sign2Obj"),
				P("Objects/Prefabs/SignObj/Sign2Obj"), SignEvent, true, "signs_2"),
			new ObjectPrototype(41, "Табличка 3", "", ItemCategories.Other, 
				T("Objects/Icons/Sign3Obj"),
				P("Objects/Prefabs/SignObj/Sign3Obj"), SignEvent, true, "signs_2"),
			new ObjectPrototype(42, "Табличка настенная", "", ItemCategories.Other, 
				T("Objects/Icons/WallSignObj"),
				P("Objects/Prefabs/SignObj/WallSignObj"), SignEvent, true, "signs"),
			new ObjectPrototype(43, "Табличка настенная 2", "", ItemCategories.Other, 
				T("Objects/Icons/WallSign2Obj"),
				P("Objects/Prefabs/SignObj/WallSign2Obj"), SignEvent, true, "signs_2"),
			new ObjectPrototype(44, "Табличка настенная 3", "", ItemCategories.Other, 
				T("Objects/Icons/WallSign3Obj"),
				P("Objects/Prefabs/SignObj/WallSign3Obj"), SignEvent, true, "signs_2"),
			new ObjectPrototype(45, "Металлическое окно (белое)", "", ItemCategories.Building, 
				T("Objects/Icons/Window5Obj"),
				P("Objects/Prefabs/WindowObj/Window5Obj"), "windows_2"),
			new ObjectPrototype(46, "Среднее металлическое окно (белое)", "", ItemCategories.Building, 
				T("Objects/Icons/Window6Obj"),
				P("Objects/Prefabs/WindowObj/Window6Obj"), "windows_2"),
			new ObjectPrototype(47, "Большое металлическое окно (белое)", "", ItemCategories.Building, 
				T("Objects/Icons/Window7Obj"),
				P("Objects/Prefabs/WindowObj/Window7Obj"), "windows_2"),
			new ObjectPrototype(48, "Табличка белая", "", ItemCategories.Other, 
				T("Objects/Icons/Sign4Obj"),
				P("Objects/Prefabs/SignObj/Sign4Obj"), SignEvent, true, "signs_3"),
			new ObjectPrototype(49, "Табличка зелёная", "", ItemCategories.Other, 
				T("Objects/Icons/Sign5Obj"),
				P("Objects/Prefabs/SignObj/Sign5Obj"), SignEvent, true, "signs_3"),
			new ObjectPrototype(50, "Табличка красная", "", ItemCategories.Other, 
				T("Objects/Icons/Sign6Obj"),
				P("Objects/Prefabs/SignObj/Sign6Obj"), SignEvent, true, "signs_3"),
			new ObjectPrototype(51, "Табличка настенная белая", "", ItemCategories.Other, 
				T("Objects/Icons/WallSign4Obj"),
				P("Objects/Prefabs/SignObj/WallSign4Obj"), SignEvent, true, "signs_3"),
			new ObjectPrototype(52, "Табличка настенная зелёная", "", ItemCategories.Other, 
				T("Objects/Icons/WallSign5Obj"),
				P("Objects/Prefabs/SignObj/WallSign5Obj"), SignEvent, true, "signs_3"),
			new ObjectPrototype(53, "Табличка настенная красная", "", ItemCategories.Other, 
				T("Objects/Icons/WallSign6Obj"),
				P("Objects/Prefabs/SignObj/WallSign6Obj"), SignEvent, true, "signs_3"),
			new ObjectPrototype(54, "Цветная лампа", "", ItemCategories.Light, 
				T("Objects/Icons/FluentLightObj"),
				P("Objects/Prefabs/LightObj/FluentLightObj"), FluentLightEvent, true, "fluent_light"),
			new ObjectPrototype(55, "Лестница чёрная", "", ItemCategories.Building, 
				T("Objects/Icons/StairsObj"),
				P("Objects/Prefabs/StairsObj/StairsObj"), "stairs"),
			new ObjectPrototype(56, "Лестница белая", "", ItemCategories.Building, 
				T("Objects/Icons/Stairs2Obj"),
				P("Objects/Prefabs/StairsObj/Stairs2Obj"), "stairs"),
			new ObjectPrototype(57, "Деревянный ящик", "", ItemCategories.Physical, 
				T("Objects/Icons/BoxObj"),
				P("Objects/Prefabs/Physical/BoxObj"), "physical"),
			new ObjectPrototype(58, "Футбольный мяч", "", ItemCategories.Physical, 
				T("Objects/Icons/FootballObj"),
				P("Objects/Prefabs/Physical/FootballObj"), "physical"),
			new ObjectPrototype(59, "Баскетбольный мяч", "", ItemCategories.Physical, 
				T("Objects/Icons/BasketBallObj"),
				P("Objects/Prefabs/Physical/BasketBallObj"), "physical"),
			new ObjectPrototype(60, "Бильярдный шар", "", ItemCategories.Physical, 
				T("Objects/Icons/BilliardBallObj"),
				P("Objects/Prefabs/Physical/BilliardBallObj"), "physical"),
			new ObjectPrototype(61, "Теннисный мяч", "", ItemCategories.Physical, 
				T("Objects/Icons/TennisBallObj"),
				P("Objects/Prefabs/Physical/TennisBallObj"), "physical"),
			new ObjectPrototype(62, "Автомобиль: Dragon", "", ItemCategories.Physical, 
				T("Objects/Icons/CarObj"),
				P("Objects/Prefabs/CarObj/CarObj"), CarEvent, false, "car"),
			new ObjectPrototype(63, "Точка возрождения", "", ItemCategories.Technical, 
				T("Objects/Icons/SpawnObj"),
				P("Objects/Prefabs/SpawnObj/SpawnObj"), "spawns"),
			new ObjectPrototype(64, "Точка возрождения (синяя)", "", ItemCategories.Technical, 
				T("Objects/Icons/SpawnBlueObj"),
				P("Objects/Prefabs/SpawnObj/SpawnBlueObj"), "spawns"),
			new ObjectPrototype(65, "Точка возрождения (красная)", "", ItemCategories.Technical, 
				T("Objects/Icons/SpawnRedObj"),
				P("Objects/Prefabs/SpawnObj/SpawnRedObj"), "spawns"),
			new ObjectPrototype(66, "Малыш", "", ItemCategories.Explosives, 
				T("Objects/Icons/NuclearObj"),
				P("Objects/Prefabs/Explosive/NuclearObj"), ExplosiveEvent, true, "nuclear"),
			new ObjectPrototype(67, "TNT", "", ItemCategories.Explosives, 
				T("Objects/Icons/TNTObj"),
				P("Objects/Prefabs/Explosive/TNTObj"), ExplosiveEvent, true, "explosives"),
			new ObjectPrototype(68, "Граната", "", ItemCategories.Explosives, 
				T("Objects/Icons/GrenadeObj"),
				P("Objects/Prefabs/Explosive/GrenadeObj"), ExplosiveEvent, true, "explosives"),
			new ObjectPrototype(69, "Часы", "", ItemCategories.Interior, 
				T("Objects/Icons/ClockObj"),
				P("Objects/Prefabs2/Clock/ClockObj"), "clock"),
			new ObjectPrototype(70, "Современный стол", "", ItemCategories.Furniture, 
				T("Objects/Icons/ModernTableObj"),
				P("Objects/Prefabs2/ModernFurniture/ModernTableObj"), "modern_furniture"),
			new ObjectPrototype(71, "Деревянный стул", "", ItemCategories.Furniture, 
				T("Objects/Icons/ModernChairObj"),
				P("Objects/Prefabs2/ModernFurniture/ModernChairObj"), "modern_furniture"),
			new ObjectPrototype(72, "Металлический стул", "", ItemCategories.Furniture, 
				T("Objects/Icons/ModernChair2Obj"),
				P("Objects/Prefabs2/ModernFurniture/ModernChair2Obj"), "modern_furniture"),
			new ObjectPrototype(73, "Современный стул", "", ItemCategories.Furniture, 
				T("Objects/Icons/ModernChair3Obj"),
				P("Objects/Prefabs2/ModernFurniture/ModernChair3Obj"), "modern_furniture"),
			new ObjectPrototype(74, "Унитаз", "", ItemCategories.Interior, 
				T("Objects/Icons/ToiletObj"),
				P("Objects/Prefabs2/Toilet/ToiletObj"), "plumbing"),
			new ObjectPrototype(75, "Раковина", "", ItemCategories.Interior, 
				T("Objects/Icons/SinkObj"),
				P("Objects/Prefabs2/Sink/SinkObj"), "plumbing"),
			new ObjectPrototype(76, "Фортепиано", "", ItemCategories.Interior, 
				T("Objects/Icons/PianoObj"),
				P("Objects/Prefabs2/Piano/PianoObj"), "piano"),
			new ObjectPrototype(77, "Дорожный барьер (белый)", "", ItemCategories.Exterior, 
				T("Objects/Icons/TrafficBarrierObj"),
				P("Objects/Prefabs2/TrafficBarriers/TrafficBarrierObj"), "industrial"),
			new ObjectPrototype(78, "Дорожный барьер (красный)", "", ItemCategories.Exterior, 
				T("Objects/Icons/TrafficBarrier2Obj"),
				P("Objects/Prefabs2/TrafficBarriers/TrafficBarrier2Obj"), "industrial"),
			new ObjectPrototype(79, "Дорожный барьер (полосатый)", "", ItemCategories.Exterior, 
				T("Objects/Icons/TrafficBarrier3Obj"),
				P("Objects/Prefabs2/TrafficBarriers/TrafficBarrier3Obj"), "industrial"),
			new ObjectPrototype(80, "Синяя бочка", "", ItemCategories.Exterior, 
				T("Objects/Icons/BarrelBlueObj"),
				P("Objects/Prefabs2/Barrels/BarrelBlueObj"), "industrial"),
			new ObjectPrototype(81, "Красная бочка", "", ItemCategories.Exterior, 
				T("Objects/Icons/BarrelRedObj"),
				P("Objects/Prefabs2/Barrels/BarrelRedObj"), "industrial"),
			new ObjectPrototype(82, "Тыква", "", ItemCategories.Light, 
				T("Objects/Icons/PumpkinObj"),
				P("Objects/Prefabs/PumpkinObj/PumpkinObj"), LightEvent, false, "pumpkin"),
			new ObjectPrototype(83, "Автомобиль: Fox", "", ItemCategories.Physical, 
				T("Objects/Icons/Car2Obj"),
				P("Objects/Prefabs/CarObj/Car2Obj"), CarEvent, false, "car2"),
			new ObjectPrototype(84, "Автомобиль: Bolt", "", ItemCategories.Physical, 
				T("Objects/Icons/Car3Obj"),
				P("Objects/Prefabs/CarObj/Car3Obj"), CarEvent, false, "car3"),
			new ObjectPrototype(85, "Автомобиль: Gear", "", ItemCategories.Physical, 
				T("Objects/Icons/Car4Obj"),
				P("Objects/Prefabs/CarObj/Car4Obj"), CarEvent, false, "car4"),
			new ObjectPrototype(86, "Автомобиль: Ziva", "", ItemCategories.Physical, 
				T("Objects/Icons/Car5Obj"),
				P("Objects/Prefabs/CarObj/Car5Obj"), CarEvent, false, "car5"),
			new ObjectPrototype(87, "Автомобиль: Viva", "", ItemCategories.Physical, 
				T("Objects/Icons/Car6Obj"),
				P("Objects/Prefabs/CarObj/Car6Obj"), CarEvent, false, "car6"),
			new ObjectPrototype(88, "Флаг", "", ItemCategories.Exterior, 
				T("Objects/Icons/FlagObj"),
				P("Objects/Prefabs2/Flag/FlagObj"), FlagEvent, true, "flag"),
			new ObjectPrototype(89, "Пальма", "", ItemCategories.Natural, 
				T("Objects/Icons/PalmObj"),
				P("Objects/Prefabs/TreeObj/PalmObj"), ""),
			new ObjectPrototype(90, "Автомобиль: Truck-X", "", ItemCategories.Physical, 
				T("Objects/Icons/Car7Obj"),
				P("Objects/Prefabs/CarObj/Car7Obj"), CarEvent, false, ""),
			new ObjectPrototype(91, "Автомобиль: BNV", "", ItemCategories.Physical, 
				T("Objects/Icons/Car8Obj"),
				P("Objects/Prefabs/CarObj/Car8Obj"), CarEvent, false, ""),
		};
		
		// Get does not check the list for duplicate IDs; IDs are unique only because the literal
		// list above assigns them that way.
		return ObjectPrototypeList;
	}

	#region Events

	// Дверь
	static void DoorEvent(GameObject GO, ObjectBehaviour OB)
	{
		// Открываем/закрываем дверь
		DoorController DC = GO.GetComponent<DoorController>();
		// Each handler takes the clicked object and looks up its controller component. The
		// null check (Unity's, which a null-conditional call would skip) means a prefab without
		// that component, including the default prefab used when loading fails, simply does
		// nothing instead of throwing. The door gets the ObjectBehaviour passed on; the other
		// handlers ignore it.
		if (DC != null) DC.ToggleState(OB);
	}
	
	// Лампа
	static void LightEvent(GameObject GO, ObjectBehaviour OB)
	{
		// Включаем/отключаем лампу
		LightControl LC = GO.GetComponent<LightControl>();
		// Used by the three lamps (IDs 20–22) and by the pumpkin (ID 82), so the pumpkin prefab
		// needs a LightControl component for a click to have any effect.
		if (LC != null) LC.ToggleState();
	}
	
	static void FluentLightEvent(GameObject GO, ObjectBehaviour OB)
	{
		// Включаем/отключаем лампу
		FluentLightControl LC = GO.GetComponent<FluentLightControl>();
		// Only the coloured lamp (ID 54) is registered with this handler. It looks up
		// FluentLightControl rather than LightControl, so pointing that entry at LightEvent would
		// make clicks do nothing unless its prefab also carried a LightControl.
		if (LC != null) LC.ToggleState();
	}
	
	// Табличка
	static void SignEvent(GameObject GO, ObjectBehaviour OB)
	{
		// Открываем редактор текста
		SignObj Sign = GO.GetComponent<SignObj>();
		// Shared by all twelve sign prototypes (IDs 39–44 and 48–53), each registered with the
		// bool set to true; the handler only asks the SignObj component to begin editing.
		if (Sign != null) Sign.RequestEdit();
	}
	
	// Уточка
	static void DuckEvent(GameObject GO, ObjectBehaviour OB)
	{
		// Нажали на уточку; крякаем
		DuckObj Duck = GO.GetComponent<DuckObj>();
		// Registered for one prototype only, the duck with ID 38.
		if (Duck != null) Duck.Quack();
	}
	
	// Автомобиль
	static void CarEvent(GameObject GO, ObjectBehaviour OB)
	{
		// Запрашиваем место в машине для того, чтобы можно было водить ее.
		CarObj Car = GO.GetComponent<CarObj>();
		// Serves every car entry: IDs 62, 83–87, 90 and 91, all filed under the Physical category.
		if (Car != null) Car.RequestSit();
	}
	
	// Взрывчатка
	static void ExplosiveEvent(GameObject GO, ObjectBehaviour OB)
	{
		// Взводим взрыватель взрывчатки
		ExplosiveObj Explosive = GO.GetComponent<ExplosiveObj>();
		// Shared by the three explosive prototypes, IDs 66–68, all registered with the bool set to
		// true.
		if (Explosive != null) Explosive.WakeUp();
	}
	
	// Флагшток
	static void FlagEvent(GameObject GO, ObjectBehaviour OB)
	{
		// Запускаем
		Flag F = GO.GetComponent<Flag>();
		// Registered only for the flag, ID 88. The call passes no arguments, which no Unity
		// Component or MonoBehaviour Invoke overload accepts, so it resolves to a method declared
		// for Flag.
		if (F != null) F.Invoke();
	}

	#endregion

	#region Некоторые часто-используемые функции сокращения

	/// <summary>
	/// Every icon in Get is built through this helper, so all icon holders share
	/// Prototypes.MissingTexture as their second argument, and their third argument is null.
	/// </summary>
	private static Forge.DynamicResource<Texture> T(string path)
	{
		// MissingTexture is read each time T runs, not when the class loads. If Get ran before
		// Prototypes.Initialize assigned it, every icon holder would receive null here.
		return new Forge.DynamicResource<Texture>(path, Prototypes.MissingTexture, null);
	}
	
	/// <summary>
	/// Prefab counterpart of T. Its second argument comes from this class's own static field, so it
	/// does not depend on the order of steps in Prototypes.Initialize.
	/// </summary>
	private static Forge.DynamicResource<GameObject> P(string path)
	{
		// The same DefaultPrefab reference goes into all 91 prefab holders, and the third argument
		// is null as in T.
		return new Forge.DynamicResource<GameObject>(path, DefaultPrefab, null);
	}

	#endregion
}
