/*
 * Holds the definitions the game builds its catalogues from: blocks, block shapes, item
 * categories, placeable objects, store items and weapons. Blocks, objects and weapons carry a
 * StoreItem string that they check with Store.IsPurchased. Each of these three has a static
 * GetPurchased that walks the matching Prototypes array (Blocks, Objects or Weapons) in order and
 * copies the purchased entries into a new array, so that array must be filled before GetPurchased
 * runs. Store item lookups scan Global.StoreItems and Global.PurchasedItems linearly on every
 * call.
 */
using System;
using UnityEngine;
using BuilderCraft;
using Forge;
using GeoEngine;

/// <summary>
/// Block definition. The fluent setters return this, so they can be chained after construction.
/// </summary>
public class BlockPrototype
{
    public readonly int ID;
    public readonly string Name;
    public readonly string Description;
    public readonly ItemCategory Category;
    public readonly DynamicResource<Texture> MainTexture;
    /// <summary>
    /// Stays null unless the six-argument constructor or SetStoreItem assigns it.
    /// </summary>
    public string StoreItem { get; private set; }
    public DynamicResource<Texture> TopSideTexture { get; private set; }
    public DynamicResource<Texture> BottomSideTexture { get; private set; }
    public DynamicResource<Texture> FrontSideTexture { get; private set; }
    public DynamicResource<Texture> BackSideTexture { get; private set; }
    public DynamicResource<Texture> LeftSideTexture { get; private set; }
    public DynamicResource<Texture> RightSideTexture { get; private set; }

    /// <summary>
    /// IsLight and Light are assigned only by UseLight, so blocks that never call it keep IsLight
    /// false.
    /// </summary>
    public bool IsLight { get; private set; }
    public LightParams Light { get; private set; }

    public IShape Shape { get; private set; }
    /// <summary>
    /// Nullable so that null can mean UseLayer was never called, as distinct from any real layer
    /// value.
    /// </summary>
    public BlockLayer? Layer { get; private set; }
    public int forcedShape { get; private set; } = -1;


    public BlockPrototype(int ID, string Name, string Description, ItemCategory Category, DynamicResource<Texture> MainTexture)
    {
        this.ID = ID;
        this.Name = Name;
        this.Description = Description;
        this.Category = Category;
        this.MainTexture = MainTexture;

        // Every face starts with the main texture. Later setters replace single faces, and a null
        // argument falls back to the main texture.
        SetTopSideTexture(MainTexture);
        SetBottomSideTexture(MainTexture);
        SetFrontSideTexture(MainTexture);
        SetBackSideTexture(MainTexture);
        SetLeftSideTexture(MainTexture);
        SetRightSideTexture(MainTexture);
    }
    public BlockPrototype(int ID, string Name, string Description, ItemCategory Category, DynamicResource<Texture> Texture, string StoreItem) : this(ID, Name, Description, Category, Texture)
    {
        SetStoreItem(StoreItem);
    }

    /// <summary>
    /// Unlike objects and weapons, a block with no store item is not treated as free here. The
    /// result depends on how Store.IsPurchased handles that value.
    /// </summary>
    public bool IsPurchased()
    {
        return Store.IsPurchased(StoreItem);
    }

    /// <summary>
    /// Builds a new array on each call and keeps the order of Prototypes.Blocks, so callers can
    /// change the result without touching the catalogue.
    /// </summary>
    public static BlockPrototype[] GetPurchased()
    {
        var prototypes = new System.Collections.Generic.List<BlockPrototype>();

        foreach (BlockPrototype prototype in Prototypes.Blocks)
        {
            if (prototype.IsPurchased())
                prototypes.Add(prototype);
        }

        return prototypes.ToArray();
    }


    public BlockPrototype SetStoreItem(string StoreItem)
    {
        this.StoreItem = StoreItem;
        return this;
    }

    public BlockPrototype SetTopSideTexture(DynamicResource<Texture> texture)
    {
        this.TopSideTexture = texture ?? MainTexture;
        return this;
    }
    public BlockPrototype SetBottomSideTexture(DynamicResource<Texture> texture)
    {
        this.BottomSideTexture = texture ?? MainTexture;
        return this;
    }
    public BlockPrototype SetFrontSideTexture(DynamicResource<Texture> texture)
    {
        this.FrontSideTexture = texture ?? MainTexture;
        return this;
    }
    public BlockPrototype SetBackSideTexture(DynamicResource<Texture> texture)
    {
        this.BackSideTexture = texture ?? MainTexture;
        return this;
    }
    public BlockPrototype SetLeftSideTexture(DynamicResource<Texture> texture)
    {
        this.LeftSideTexture = texture ?? MainTexture;
        return this;
    }
    public BlockPrototype SetRightSideTexture(DynamicResource<Texture> texture)
    {
        this.RightSideTexture = texture ?? MainTexture;
        return this;
    }

    public BlockPrototype UseLight(Color color, int radius, float intensity)
    {
        // Calling UseLight a second time replaces both values and registers the light again under
        // the same byte ID.
        IsLight = true;
        Light = new LightParams(color, radius, intensity);
        // The ID is cast to byte, so light blocks rely on IDs from 0 to 255. Larger IDs wrap
        // around.
        StaticLight.SetLightBlock((byte)ID, Light);
        return this;
    }

    public BlockPrototype UseShape<T>() where T : IShape
    {
        // T needs a public parameterless constructor, or CreateInstance throws.
        Shape = (IShape)Activator.CreateInstance(typeof(T));
        return this;
    }
    /// <summary>
    /// Sets the shape first and then the layer; the result is the same as calling
    /// UseShape&lt;T&gt;().UseLayer(layer) yourself.
    /// </summary>
    public BlockPrototype UseShape<T>(BlockLayer layer) where T : IShape
        => UseShape<T>().UseLayer(layer);
    public BlockPrototype UseLayer(BlockLayer layer)
    {
        Layer = layer;
        return this;
    }

    /// <summary>
    /// -1, the default, means no shape is forced.
    /// </summary>
    public BlockPrototype BehaveAs(int shape)
    {
        this.forcedShape = shape;
        return this;
    }
}
/// <summary>
/// A plain record of a shape's ID, title and icon; nothing here links it to
/// BlockPrototype.forcedShape or Shape.
/// </summary>
public class BlockShapePrototype
{
    public readonly int ID;
    public readonly string Title;
    public readonly DynamicResource<Texture> Icon;

    public BlockShapePrototype(int ID, string Title, DynamicResource<Texture> Icon)
    {
        this.ID = ID;
        this.Title = Title;
        this.Icon = Icon;
    }
}
public class ItemCategory
{
    public readonly int ID;
    public readonly string Title;

    public ItemCategory(int ID, string Title)
    {
        this.ID = ID;
        this.Title = Title;
    }
}
public class ObjectPrototype
{
    public readonly int ID;
    public readonly string Name;
    public readonly string Description;
    public readonly DynamicResource<Texture> Icon;
    public readonly DynamicResource<GameObject> Object;
    public readonly ItemCategory Category;
    public readonly string StoreItem;
    public readonly Action<GameObject, ObjectBehaviour> InteractiveEvent;
    /// <summary>
    /// When the shorter constructor is used, this stays false and InteractiveEvent stays null.
    /// </summary>
    public readonly bool PrivateInteractive;

    /// <summary>
    /// The default store item "" makes IsPurchased return true, so an object built without one is
    /// free.
    /// </summary>
    public ObjectPrototype(int ID, string Name, string Description, ItemCategory Category, DynamicResource<Texture> Icon, DynamicResource<GameObject> Object, string StoreItem = "")
    {
        this.ID = ID;
        this.Name = Name;
        this.Description = Description;
        this.Category = Category;
        this.Icon = Icon;
        this.Object = Object;
        this.StoreItem = StoreItem;
    }
    /// <summary>
    /// Runs the shorter constructor first, so every field it sets is filled before the handler and
    /// flag are stored.
    /// </summary>
    public ObjectPrototype(int ID, string Name, string Description, ItemCategory Category, DynamicResource<Texture> Icon, DynamicResource<GameObject> Object, Action<GameObject, ObjectBehaviour> InteractiveEvent, bool PrivateInteractive, string StoreItem = "") : this(ID, Name, Description, Category, Icon, Object, StoreItem)
    {
        this.InteractiveEvent = InteractiveEvent;
        this.PrivateInteractive = PrivateInteractive;
    }

    /// <summary>
    /// An empty store item means the object is free and always available.
    /// </summary>
    public bool IsPurchased()
    {
        return string.IsNullOrEmpty(StoreItem) || Store.IsPurchased(StoreItem);
    }

    public static ObjectPrototype[] GetPurchased()
    {
        var prototypes = new System.Collections.Generic.List<ObjectPrototype>();

        foreach (ObjectPrototype prototype in Prototypes.Objects)
        {
            if (prototype.IsPurchased())
                prototypes.Add(prototype);
        }

        return prototypes.ToArray();
    }
}
public class StoreItemPrototype
{
    public readonly string ID;
    public readonly string Title;
    public readonly string Description;
    public readonly DynamicResource<Texture> Icon;
    public readonly ItemCategory Category;

    /// <summary>
    /// The Name parameter is stored in Title.
    /// </summary>
    public StoreItemPrototype(string ID, string Name, string Description, DynamicResource<Texture> Icon, ItemCategory Category)
    {
        this.ID = ID;
        this.Title = Name;
        this.Description = Description;
        this.Icon = Icon;
        this.Category = Category;
    }

    /// <summary> Gets an instance of the StoreItem class about this ID </summary>
    /// <returns> StoreItem class </returns>
    public StoreItem GetStoreItem()
    {
        // Returns the first item whose ID matches, or null if none does. When IDs repeat, later
        // entries are never returned. The static Get below does the same search for any ID.
        foreach (StoreItem item in Global.StoreItems)
        {
            if (item.ID == ID)
                return item;
        }
        return null;
    }

    /// <summary> Gets an instance of the StoreItemOwnership class about this ID </summary>
    /// <returns> StoreItemOwnership class </returns>
    public StoreItemOwnership GetOwnership()
    {
        // Among all ownership entries for this ID, keeps the one with the largest Expiration.
        // Because the test is >=, a tie goes to the later entry. Example: matches with Expiration
        // 100 and then 250 return the 250 entry. Since the running maximum starts at 0, a match
        // with a negative Expiration is never chosen, and the method returns null when nothing
        // matches.
        StoreItemOwnership newestItem = null;
        int newestExpiration = 0;

        foreach (StoreItemOwnership item in Global.PurchasedItems)
        {
            if (item.ID == ID && item.Expiration >= newestExpiration)
            {
                newestItem = item;
                newestExpiration = item.Expiration;
            }
        }

        return newestItem;
    }

    /// <summary> Is this item already purchased? </summary>
    /// <returns> bool </returns>
    public bool IsPurchased()
    {
        // Passes the ID straight through, with no empty-string shortcut like the one objects and
        // weapons use.
        return Store.IsPurchased(ID);
    }

    /// <summary> Gets an instance of the StoreItem class about this ID </summary>
    /// <returns> StoreItem class </returns>
    public static StoreItem Get(string ID)
    {
        foreach (StoreItem item in Global.StoreItems)
        {
            if (item.ID == ID)
                return item;
        }
        return null;
    }
}
public class WeaponPrototype
{
    /// <summary>
    /// Public mutable fields with defaults, so a weapon made with new and left unchanged is free
    /// (empty StoreItem), deals 10 damage and holds 30 rounds.
    /// </summary>
    public string Name = "";
    public string Description = "";
    public Vector3 Position = Vector3.zero;
    public string StoreItem = "";
    public int Damage = 10;
    public float Accuracy = 1f;
    public float HipAccuracy = 1f;
    public float Distance = 100f;
    public float FireRate = 0.1f;
    public bool SingleFire = true;
    public int Ammo = 30;
    public int AmmoRecharges = 10;

    /// <summary>
    /// Unlike the other prototypes, Icon and Prefab are plain Unity objects rather than
    /// DynamicResource wrappers. They stay null, and ID stays 0, until something assigns them.
    /// </summary>
    public int ID;
    public Texture Icon;
    public GameObject Prefab;

    /// <summary>
    /// Total ammo is the magazine size times the refills. The defaults give 30 * 10 = 300.
    /// </summary>
    public int GetMaxAmmo()
    {
        // A weapon with AmmoRecharges set to 0 gets a total of 0, whatever its magazine size.
        return Ammo * AmmoRecharges;
    }

    public bool IsPurchased()
    {
        // Applies the same rule as ObjectPrototype: a null or empty StoreItem counts as purchased
        // without asking Store.
        return string.IsNullOrEmpty(StoreItem) || Store.IsPurchased(StoreItem);
    }

    /// <summary>
    /// Filters Prototypes.Weapons into a new array in catalogue order, the same way the block and
    /// object versions do.
    /// </summary>
    public static WeaponPrototype[] GetPurchased()
    {
        var prototypes = new System.Collections.Generic.List<WeaponPrototype>();

        foreach (WeaponPrototype prototype in Prototypes.Weapons)
        {
            if (prototype.IsPurchased())
                prototypes.Add(prototype);
        }

        return prototypes.ToArray();
    }
}
