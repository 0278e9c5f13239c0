/*
 * Loads the shared GUI skin and every interface texture as static fields, filled when the class is
 * first used. Two helpers shape the fields: T loads a Texture directly and leaves null if the
 * asset is absent, while R wraps a path in a Forge.DynamicResource together with the Missing
 * texture. Field initializers run from top to bottom, so Missing must stay above every R field;
 * placed below them, it would still be null when R passes it along. The loads run inside the type
 * initializer, on whichever thread first touches the class. No field is readonly, so any code can
 * replace one after loading.
 */
using UnityEngine;

//класс для загрузки системных ресурсов
public class UIResources {

	//загрузка стиля, и пустой стиль, если ресурс не нашёлся
	public static GUISkin CommonSkin = Resources.Load ("GUI/CommonUI") as GUISkin ?? new GUISkin();
	
	//цветные текстуры
	public static Texture Missing = T ("Textures/MissingTexture");
	/// <summary>
	/// Each of these colors comes as a plain texture followed by its Hover variant, loaded eagerly
	/// through T; a path with no asset leaves that field null, because Resources.Load returns null
	/// rather than throwing.
	/// </summary>
	public static Texture Orange = T ("GUI/Textures/Colors/Orange");
	public static Texture OrangeHover = T ("GUI/Textures/Colors/OrangeHover");
	public static Texture Green = T ("GUI/Textures/Colors/Green");
	public static Texture GreenHover = T ("GUI/Textures/Colors/GreenHover");
	public static Texture Red = T ("GUI/Textures/Colors/Red");
	public static Texture RedHover = T ("GUI/Textures/Colors/RedHover");
	public static Texture Blue = T ("GUI/Textures/Colors/Blue");
	public static Texture BlueHover = T ("GUI/Textures/Colors/BlueHover");
	/// <summary>
	/// The neutral shades from here down have no Hover variant, so only Orange, Green, Red and Blue
	/// can be paired with a hover state.
	/// </summary>
	public static Texture Lightgray = T ("GUI/Textures/Colors/LightGray");
	public static Texture Gray = T ("GUI/Textures/Colors/Gray");
	public static Texture Charcoal = T ("GUI/Textures/Colors/Charcoal");
	public static Texture White = T ("GUI/Textures/Colors/White");
	public static Texture Dark = T ("GUI/Textures/Colors/Dark");
	
	//текстуры кнопок
	public static Texture Button = T ("GUI/Textures/Skin/Button");
	/// <summary>
	/// Button textures keep the same plain and Hover pairing; the default pair has no color, and
	/// the colored ones put the color before Button in the field name but after it in the asset
	/// path, for example GreenButton loads ButtonGreen.
	/// </summary>
	public static Texture ButtonHover = T ("GUI/Textures/Skin/ButtonHover");
	public static Texture GreenButton = T ("GUI/Textures/Skin/ButtonGreen");
	public static Texture GreenButtonHover = T ("GUI/Textures/Skin/ButtonGreenHover");
	public static Texture RedButton = T ("GUI/Textures/Skin/ButtonRed");
	public static Texture RedButtonHover = T ("GUI/Textures/Skin/ButtonRedHover");
	public static Texture BlueButton = T ("GUI/Textures/Skin/ButtonBlue");
	public static Texture BlueButtonHover = T ("GUI/Textures/Skin/ButtonBlueHover");

	/// <summary>
	/// UIBackground is also a plain Texture through T, so it may be null when the asset is absent,
	/// with no fallback applied.
	/// </summary>
	public static Texture UIBackground = T ("GUI/Textures/Skin/UIBackground");
	
	//примитивы
	public static Forge.DynamicResource<Texture> Coin = R ("GUI/Textures/Primitives/Coin");
	/// <summary>
	/// Most icons from here on go through R, so each field holds a wrapper that keeps its path
	/// alongside the Missing texture instead of a loaded Texture; the few T fields in this group
	/// are plain textures with no such fallback.
	/// </summary>
	public static Forge.DynamicResource<Texture> Emerald = R ("GUI/Textures/Primitives/Emerald");
	public static Forge.DynamicResource<Texture> Close = R ("GUI/Textures/Primitives/Close");
	/// <summary>
	/// Many icons come in pairs with a Dark or Light suffix that appears in both the field name and
	/// the asset path, so adding a variant means adding both the asset and a new field.
	/// </summary>
	public static Forge.DynamicResource<Texture> CloseDark = R ("GUI/Textures/Primitives/CloseDark");
	public static Forge.DynamicResource<Texture> Search = R ("GUI/Textures/Primitives/Search");
	public static Forge.DynamicResource<Texture> SearchDark = R ("GUI/Textures/Primitives/SearchDark");
	public static Forge.DynamicResource<Texture> Edit = R ("GUI/Textures/Primitives/Edit");
	public static Forge.DynamicResource<Texture> EditDark = R ("GUI/Textures/Primitives/EditDark");
	public static Forge.DynamicResource<Texture> Left = R ("GUI/Textures/Primitives/Left");
	public static Forge.DynamicResource<Texture> LeftDark = R ("GUI/Textures/Primitives/LeftDark");
	public static Forge.DynamicResource<Texture> Right = R ("GUI/Textures/Primitives/Right");
	public static Forge.DynamicResource<Texture> RightDark = R ("GUI/Textures/Primitives/RightDark");
	public static Forge.DynamicResource<Texture> Info = R ("GUI/Textures/Primitives/Info");
	public static Forge.DynamicResource<Texture> InfoDark = R ("GUI/Textures/Primitives/InfoDark");
	public static Forge.DynamicResource<Texture> Rating = R ("GUI/Textures/Primitives/Rating");
	public static Forge.DynamicResource<Texture> RatingLight = R ("GUI/Textures/Primitives/RatingLight");
	public static Forge.DynamicResource<Texture> Views = R ("GUI/Textures/Primitives/Views");
	public static Forge.DynamicResource<Texture> ViewsLight = R ("GUI/Textures/Primitives/ViewsLight");
	public static Forge.DynamicResource<Texture> Params = R ("GUI/Textures/Primitives/Params");
	public static Forge.DynamicResource<Texture> Thumbnail = R ("GUI/Textures/Primitives/Thumbnail");
	/// <summary>
	/// Preloader, PreloaderDark and Bug are loaded directly with T, so unlike their R neighbours
	/// they are Texture objects loaded during class initialization and may be null.
	/// </summary>
	public static Texture Preloader = T ("GUI/Textures/Primitives/Preloader");
	public static Texture PreloaderDark = T ("GUI/Textures/Primitives/PreloaderDark");
	public static Texture Bug = T ("GUI/Textures/Primitives/Bug");
	public static Forge.DynamicResource<Texture> MusicOn = R ("GUI/Textures/Primitives/MusicOn");
	public static Forge.DynamicResource<Texture> MusicOff = R ("GUI/Textures/Primitives/MusicOff");
	public static Forge.DynamicResource<Texture> SoundOn = R ("GUI/Textures/Primitives/SoundOn");
	public static Forge.DynamicResource<Texture> SoundOff = R ("GUI/Textures/Primitives/SoundOff");
	public static Forge.DynamicResource<Texture> Add = R ("GUI/Textures/Primitives/Add");
	public static Forge.DynamicResource<Texture> Remove = R ("GUI/Textures/Primitives/Remove");
	public static Forge.DynamicResource<Texture> Alert = R ("GUI/Textures/Primitives/Alert");
	public static Forge.DynamicResource<Texture> ArrowUp = R ("GUI/Textures/Primitives/ArrowUp");
	public static Forge.DynamicResource<Texture> ArrowDown = R ("GUI/Textures/Primitives/ArrowDown");
	public static Forge.DynamicResource<Texture> ArrowLeft = R ("GUI/Textures/Primitives/ArrowLeft");
	public static Forge.DynamicResource<Texture> ArrowRight = R ("GUI/Textures/Primitives/ArrowRight");
	public static Forge.DynamicResource<Texture> On = R ("GUI/Textures/Primitives/On");
	public static Forge.DynamicResource<Texture> Off = R ("GUI/Textures/Primitives/Off");
	public static Forge.DynamicResource<Texture> Check = R ("GUI/Textures/Primitives/Check");
	public static Forge.DynamicResource<Texture> Refresh = R ("GUI/Textures/Primitives/Refresh");
	/// <summary>
	/// Avatar, Profile and ProfileDark are likewise plain T textures with no fallback.
	/// </summary>
	public static Texture Avatar = T ("GUI/Textures/Primitives/Avatar");
	public static Texture Profile = T ("GUI/Textures/Primitives/Profile");
	public static Texture ProfileDark = T ("GUI/Textures/Primitives/ProfileDark");
	public static Forge.DynamicResource<Texture> Controls = R ("GUI/Textures/Primitives/Controls");
	public static Forge.DynamicResource<Texture> ChangeLog = R ("GUI/Textures/Primitives/ChangeLog");
	public static Forge.DynamicResource<Texture> Credits = R ("GUI/Textures/Primitives/Credits");
	public static Forge.DynamicResource<Texture> Official = R ("GUI/Textures/Primitives/Official");
	public static Forge.DynamicResource<Texture> EditorsChoice = R ("GUI/Textures/Primitives/EditorsChoice");
	public static Forge.DynamicResource<Texture> Lock = R ("GUI/Textures/Primitives/Lock");
	public static Forge.DynamicResource<Texture> Windows = R ("GUI/Textures/Primitives/Windows");
	public static Forge.DynamicResource<Texture> InvSectionSelector = R ("GUI/Textures/Primitives/InvSectionSelector");
	public static Forge.DynamicResource<Texture> Sight = R ("GUI/Textures/Primitives/Sight");
	public static Forge.DynamicResource<Texture> ShootingSight = R ("GUI/Textures/Primitives/ShootingSight");
	public static Forge.DynamicResource<Texture> ShootingSightActive = R ("GUI/Textures/Primitives/ShootingSightActive");
	public static Forge.DynamicResource<Texture> Key = R ("GUI/Textures/Primitives/Key");
	public static Forge.DynamicResource<Texture> Play = R ("GUI/Textures/Primitives/Play");
	public static Forge.DynamicResource<Texture> Top = R ("GUI/Textures/Primitives/Top");
	public static Forge.DynamicResource<Texture> Settings = R ("GUI/Textures/Primitives/Settings");
	public static Forge.DynamicResource<Texture> Fullscreen = R ("");
	public static Forge.DynamicResource<Texture> Store = R ("GUI/Textures/Primitives/Store");
	public static Forge.DynamicResource<Texture> Save = R ("GUI/Textures/Primitives/Save");
	public static Forge.DynamicResource<Texture> Quit = R ("GUI/Textures/Primitives/Quit");
	public static Forge.DynamicResource<Texture> Statistics = R ("GUI/Textures/Primitives/Statictics");
	public static Forge.DynamicResource<Texture> StatisticsDark = R ("GUI/Textures/Primitives/StaticticsDark");
	public static Forge.DynamicResource<Texture> Users = R ("GUI/Textures/Primitives/Users");
	public static Forge.DynamicResource<Texture> UsersDark = R ("GUI/Textures/Primitives/UsersDark");
	public static Forge.DynamicResource<Texture> Clan = R ("GUI/Textures/Primitives/Clan");
	public static Forge.DynamicResource<Texture> StoreDark = R ("GUI/Textures/Primitives/StoreDark");
	public static Forge.DynamicResource<Texture> Items = R ("GUI/Textures/Primitives/Items");
	public static Forge.DynamicResource<Texture> Health = R ("GUI/Textures/Primitives/Health");
	public static Forge.DynamicResource<Texture> Hunger = R ("GUI/Textures/Primitives/Hunger");
	public static Forge.DynamicResource<Texture> Blocks = R ("GUI/Textures/Primitives/Blocks");
	public static Forge.DynamicResource<Texture> Objects = R ("GUI/Textures/Primitives/Objects");
	public static Forge.DynamicResource<Texture> Combat = R ("GUI/Textures/Primitives/Combat");
	public static Forge.DynamicResource<Texture> XP = R ("GUI/Textures/Primitives/XP");
	public static Forge.DynamicResource<Texture> Clock = R ("GUI/Textures/Primitives/Clock");
	/// <summary>
	/// These Light variants repeat the five icons just above, Blocks, Objects, Combat, XP and
	/// Clock, in the same order.
	/// </summary>
	public static Forge.DynamicResource<Texture> BlocksLight = R ("GUI/Textures/Primitives/BlocksLight");
	public static Forge.DynamicResource<Texture> ObjectsLight = R ("GUI/Textures/Primitives/ObjectsLight");
	public static Forge.DynamicResource<Texture> CombatLight = R ("GUI/Textures/Primitives/CombatLight");
	public static Forge.DynamicResource<Texture> XPLight = R ("GUI/Textures/Primitives/XPLight");
	public static Forge.DynamicResource<Texture> ClockLight = R ("GUI/Textures/Primitives/ClockLight");
	public static Forge.DynamicResource<Texture> Weapons = R ("GUI/Textures/Primitives/Weapons");
	/// <summary>
	/// Day, Night, Morning and Evening, and then Sunny and Rainy, are separate fields rather than
	/// an indexed set, so picking one from a value needs an explicit mapping to the field.
	/// </summary>
	public static Forge.DynamicResource<Texture> Day = R ("GUI/Textures/Primitives/Day");
	public static Forge.DynamicResource<Texture> Night = R ("GUI/Textures/Primitives/Night");
	public static Forge.DynamicResource<Texture> Morning = R ("GUI/Textures/Primitives/Morning");
	public static Forge.DynamicResource<Texture> Evening = R ("GUI/Textures/Primitives/Evening");
	public static Forge.DynamicResource<Texture> Sunny = R ("GUI/Textures/Primitives/Sunny");
	public static Forge.DynamicResource<Texture> Rainy = R ("GUI/Textures/Primitives/Rainy");
	/// <summary>
	/// Cube and Sphere icons share the Solid, Stroke and Clear suffixes; only the cube set has a
	/// Walls variant.
	/// </summary>
	public static Forge.DynamicResource<Texture> CubeSolid = R ("GUI/Textures/Primitives/CubeSolid");
	public static Forge.DynamicResource<Texture> CubeStroke = R ("GUI/Textures/Primitives/CubeStroke");
	public static Forge.DynamicResource<Texture> CubeWalls = R ("GUI/Textures/Primitives/CubeWalls");
	public static Forge.DynamicResource<Texture> CubeClear = R ("GUI/Textures/Primitives/CubeClear");
	public static Forge.DynamicResource<Texture> SphereSolid = R ("GUI/Textures/Primitives/SphereSolid");
	public static Forge.DynamicResource<Texture> SphereStroke = R ("GUI/Textures/Primitives/SphereStroke");
	public static Forge.DynamicResource<Texture> SphereClear = R ("GUI/Textures/Primitives/SphereClear");
	
	//форма блоков
	public static Forge.DynamicResource<Texture> BlockShape0 = R ("GUI/BlockForms/Shape0");
	/// <summary>
	/// The number in each BlockShape name is the same as the one in its asset path; there is no
	/// array here, so a shape number reaches its texture only through the field name.
	/// </summary>
	public static Forge.DynamicResource<Texture> BlockShape1 = R ("GUI/BlockForms/Shape1");
	public static Forge.DynamicResource<Texture> BlockShape2 = R ("GUI/BlockForms/Shape2");
	public static Forge.DynamicResource<Texture> BlockShape3 = R ("GUI/BlockForms/Shape3");
	public static Forge.DynamicResource<Texture> BlockShape4 = R ("GUI/BlockForms/Shape4");
	public static Forge.DynamicResource<Texture> BlockShape5 = R ("GUI/BlockForms/Shape5");
	public static Forge.DynamicResource<Texture> BlockShape6 = R ("GUI/BlockForms/Shape6");
	public static Forge.DynamicResource<Texture> BlockShape7 = R ("GUI/BlockForms/Shape7");
	public static Forge.DynamicResource<Texture> BlockShape8 = R ("GUI/BlockForms/Shape8");
	public static Forge.DynamicResource<Texture> BlockShape9 = R ("GUI/BlockForms/Shape9");
	public static Forge.DynamicResource<Texture> BlockShape10 = R ("GUI/BlockForms/Shape10");
	public static Forge.DynamicResource<Texture> BlockShape11 = R ("GUI/BlockForms/Shape11");
	public static Forge.DynamicResource<Texture> BlockShape12 = R ("GUI/BlockForms/Shape12");
	public static Forge.DynamicResource<Texture> BlockShape15 = R ("GUI/BlockForms/Shape15");
	
	//формы миров
	public static Forge.DynamicResource<Texture> WorldType0 = R ("GUI/WorldTypes/WorldType0");
	/// <summary>
	/// WorldType0 through WorldType4 use the same scheme, with the field's number equal to the
	/// number in its path.
	/// </summary>
	public static Forge.DynamicResource<Texture> WorldType1 = R ("GUI/WorldTypes/WorldType1");
	public static Forge.DynamicResource<Texture> WorldType2 = R ("GUI/WorldTypes/WorldType2");
	public static Forge.DynamicResource<Texture> WorldType3 = R ("GUI/WorldTypes/WorldType3");
	public static Forge.DynamicResource<Texture> WorldType4 = R ("GUI/WorldTypes/WorldType4");
	
	//примитивы поверхностей
	public static Forge.DynamicResource<Texture> SurfaceType0 = R ("Blocks/1"); // Тёмный мох
	/// <summary>
	/// Surface textures come from the Blocks folder outside the GUI tree, and the field's number
	/// does not match the path's number, for example SurfaceType1 loads Blocks/4.
	/// </summary>
	public static Forge.DynamicResource<Texture> SurfaceType1 = R ("Blocks/4"); // Булыжник
	public static Forge.DynamicResource<Texture> SurfaceType2 = R ("Blocks/52"); // Ровная плитка
	
	/// <summary>
	/// RUS, ENG and the images after them are R fields like most icons, each paired with Missing.
	/// </summary>
	public static Forge.DynamicResource<Texture> RUS = R ("GUI/Textures/Primitives/RUS");
	public static Forge.DynamicResource<Texture> ENG = R ("GUI/Textures/Primitives/ENG");
	public static Forge.DynamicResource<Texture> VKLogo = R ("GUI/Textures/Primitives/VKLogo");
	public static Forge.DynamicResource<Texture> VKLogoTransparent = R ("GUI/Textures/Primitives/VKLogoTransparent");
	public static Forge.DynamicResource<Texture> VKSaleDay = R ("GUI/Textures/Primitives/VKSaleDay");
	public static Forge.DynamicResource<Texture> Empty = R ("GUI/Textures/Empty");
	
	/// <summary>
	/// UnderWater and the Premium banners sit outside the Primitives folder, as their paths show,
	/// yet use the same R wrapper.
	/// </summary>
	public static Forge.DynamicResource<Texture> UnderWater = R ("Textures/UnderWater");
	public static Forge.DynamicResource<Texture> Multiplayer = R ("GUI/Textures/Primitives/Multiplayer");
	public static Forge.DynamicResource<Texture> PremiumBanner = R ("GUI/Premium/PremiumBanner");
	public static Forge.DynamicResource<Texture> SaleDayBanner = R ("GUI/Premium/SaleDayBanner");

	/// <summary>
	/// T returns whatever Resources.Load&lt;Texture&gt; yields, the loaded asset or null when
	/// nothing is at that path under a Resources folder, so code reading a T field must handle null
	/// itself.
	/// </summary>
	static Texture T (string path) {
		return Resources.Load<Texture> (path);
	}

	/// <summary>
	/// R builds a new wrapper on each call, pairing the path with the value Missing holds at that
	/// moment; since static initializers run top to bottom, Missing has already been assigned
	/// before any R field is initialized.
	/// </summary>
	static Forge.DynamicResource<Texture> R (string path) {
		// The Missing reference is handed over during initialization, so assigning a new texture
		// to the public Missing field later does not change what earlier wrappers received.
		return new Forge.DynamicResource<Texture> (path, Missing);
	}
}
