/*
 * Map holds a server map record and resolves its thumbnail: a locally set texture first, then one
 * fetched from the release host, then a placeholder. UserExtraData keeps play statistics as
 * SafeInt values and converts them to and from the plain UserExtraDataUnsafe for JSON. Its shared
 * Update ticks every registered instance about once a second. UserDataObject is the whole user
 * payload: Apply copies it into Global, swaps the extra data, loads the avatar and finally runs
 * Core.OnUserDataLoad.
 */
using UnityEngine;
using Forge;

[System.Serializable]
public class Map
{
    public int ID;
    public string
        Owner,
        Title,
        Description,
        Color;
    public int Rating, Views;
    public bool Published;
    public string
        OwnerNickname,
        Thumbnail,
        MapFile,
        Data;
    public MapSelection Selection;
    public int MapSize;

    Texture ThumbnailImage = null;

    /// <summary>
    /// When the map is collected, this releases the web image cached for its thumbnail URL.
    /// </summary>
    ~Map()
    {
        if (HasThumbnail)
            WebImage.Unload(GetThumbnailURL());
    }

    public bool IsOwned()
    {
        // Owner is compared against the whole session ID, platform prefix included.
        return Owner == Secure.ID;
    }

    public bool IsVoted()
    {
        return Global.VotedMaps.Contains(ID);
    }

    public Texture GetThumbnail()
    {
        if (ThumbnailImage != null)
            return ThumbnailImage;

        // WebImage.Get is given the placeholder as its fallback.
        if (HasThumbnail)
            return WebImage.Get(GetThumbnailURL(), UIResources.Thumbnail);

        return UIResources.Thumbnail;
    }

    public bool HasThumbnail => !string.IsNullOrEmpty(Thumbnail);

    public string GetThumbnailURL()
    {
        // Thumbnail is a path appended to the release host, whatever channel is running.
        return Global.BuildSettings.GetHost(ReleaseChannel.Release) + Thumbnail;
    }

    public void SetThumbnail(Texture tex)
    {
        ThumbnailImage = tex;
    }
}

/// <summary>
/// Plain-int twin of UserExtraData, field for field, used as its JSON form.
/// </summary>
[System.Serializable]
public class UserExtraDataUnsafe
{
    public int
        Experience,
        BlocksCreated, BlocksDestroyed, ObjectsCreated, ObjectsDestroyed,
        GameTime,
        Kills, Deaths,
        CoinsMax, EmeraldsMax,
        FPSAverage;
}

/// <summary>
/// Every instance registers itself in Instances and gets a tick from Update; the finalizer cannot
/// run while the list still holds it, so UserDataObject.Apply takes out the one it replaces.
/// </summary>
public class UserExtraData
{
    // --- static part ---- //

    public static System.Collections.Generic.List<UserExtraData> Instances = new System.Collections.Generic.List<UserExtraData>();

    public UserExtraData()
    {
        Instances.Add(this);
    }

    ~UserExtraData()
    {
        Instances.Remove(this);
    }

    public static UserExtraData Create(UserExtraDataUnsafe stats)
    {
        // A null stats object produces a record with every counter at zero.
        if (stats == null)
            stats = new UserExtraDataUnsafe();

        return new UserExtraData()
        {
            Experience = stats.Experience,
            BlocksCreated = stats.BlocksCreated,
            BlocksDestroyed = stats.BlocksDestroyed,
            ObjectsCreated = stats.ObjectsCreated,
            ObjectsDestroyed = stats.ObjectsDestroyed,
            GameTime = stats.GameTime,
            Kills = stats.Kills,
            Deaths = stats.Deaths,
            CoinsMax = stats.CoinsMax,
            EmeraldsMax = stats.EmeraldsMax,
            FPSAverage = stats.FPSAverage
        };
    }

    public static UserExtraData Decode(string data)
    {
        // Null or empty input goes on as an empty string, and Create turns a null parse result
        // into zeros.
        if (string.IsNullOrEmpty(data))
            data = "";

        return Create(JsonUtility.FromJson<UserExtraDataUnsafe>(data));
    }

    // --- dynamic part ---- //
    public SafeInt
        Experience,
        BlocksCreated, BlocksDestroyed, ObjectsCreated, ObjectsDestroyed,
        GameTime,
        Kills, Deaths,
        CoinsMax, EmeraldsMax,
        FPSAverage;

    public string Encode()
    {
        // Each SafeInt field is assigned straight into an int field of the plain record, which is
        // then serialized.
        return JsonUtility.ToJson(new UserExtraDataUnsafe()
        {
            Experience = Experience,
            BlocksCreated = BlocksCreated,
            BlocksDestroyed = BlocksDestroyed,
            ObjectsCreated = ObjectsCreated,
            ObjectsDestroyed = ObjectsDestroyed,
            GameTime = GameTime,
            Kills = Kills,
            Deaths = Deaths,
            CoinsMax = CoinsMax,
            EmeraldsMax = EmeraldsMax,
            FPSAverage = FPSAverage
        });
    }

    static float timer = 0;

    public static void Update()
    {
        // Unscaled time keeps GameTime counting while the time scale is zero. Resetting to 0 drops
        // whatever ran past one second.
        timer += Time.unscaledDeltaTime;
        if (timer > 1.0f)
        {
            foreach (var data in Instances)
            {
                data.GameTime++;

                // Every 300 ticks, about five minutes, adds one experience point: GameTime going
                // from 299 to 300 gives +1.
                if (data.GameTime % 300 == 0)
                    data.Experience++;

                // The FPS average is updated only in the game scene. Elsewhere it keeps its last
                // value.
                if (Helpers.CurrentScene == App.GameScene)
                    data.FPSAverage = FPS.GetAverageFPS();

                // CoinsMax and EmeraldsMax track the highest balances seen so far.
                if (Global.User.Coins > data.CoinsMax)
                    data.CoinsMax = Global.User.Coins;

                if (Global.User.Emeralds > data.EmeraldsMax)
                    data.EmeraldsMax = Global.User.Emeralds;
            }

            timer = 0;
        }
    }
}

[System.Serializable]
public class UserDataObject
{
    public ServerConfig ServerConfig;
    public UserEntity User;
    public UserExtraDataUnsafe Extra;
    public Map[] Maps;
    public StoreItem[] Store;
    public BankItem[] Bank;
    public SubscriptionItem[] SubscriptionItems;
    public StoreItemOwnership[] PurchasedItems;
    public string[] ActiveSubscriptions;
    public int[] VotedMaps;
    public Server[] Servers;

    public static string ToJSON(UserDataObject obj)
    {
        return JsonUtility.ToJson(obj);
    }

    public static UserDataObject FromJSON(string jsonString)
    {
        return JsonUtility.FromJson<UserDataObject>(jsonString);
    }

    public void Apply()
    {
        Global.User = User;
        GameData.Load();
        // The old instance is taken out of Instances first so it stops being ticked. Create
        // registers the new one through its constructor.
        UserExtraData.Instances.Remove(Global.ExtraData);
        Global.ExtraData = UserExtraData.Create(Extra);
        // Each Global list is a fresh copy of the payload array.
        Global.StoreItems = new System.Collections.Generic.List<StoreItem>(Store);
        Global.BankItems = new System.Collections.Generic.List<BankItem>(Bank);
        Global.SubscriptionItems = new System.Collections.Generic.List<SubscriptionItem>(SubscriptionItems);
        Global.Maps = new System.Collections.Generic.List<Map>(Maps);
        Global.VotedMaps = new System.Collections.Generic.List<int>(VotedMaps);
        Global.Servers = new System.Collections.Generic.List<Server>(Servers);
        Global.ServerConfig = ServerConfig;
        Global.PurchasedItems = new System.Collections.Generic.List<StoreItemOwnership>(PurchasedItems);
        Global.ActiveSubscriptions = new System.Collections.Generic.List<string>(ActiveSubscriptions);

        // AvatarImage is set in the load callback rather than here.
        Web.LoadImage(User.Avatar, a => Global.AvatarImage = a);

        // This runs last, so settings load and the hardware push happen with Global already
        // filled.
        Core.OnUserDataLoad();
    }
}
