// Stands in for the game's web service: what it stores (accounts, maps, clans, bug reports) and the
// catalogue it reads from catalogue.json (store, bank, subscriptions, Photon servers, change log).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace WebService;

/// <summary>An amount of in-game currency (the game's Money).</summary>
public class Reward { public int Coins, Emeralds; }

/// <summary>A store plan: Duration in seconds (0 = forever), price in coins or emeralds.</summary>
public class CataloguePlan { public int Duration, Coins, Emeralds; public float Discount, CostRatio; }
public class CatalogueItem { public string ID; public List<CataloguePlan> Plans = new(); }
/// <summary>Real-money currency pack; Price is in the platform's votes.</summary>
public class BankOffer { public string ID; public int Coins, Emeralds, Price; public float Discount; }
/// <summary>Real-money subscription; Period in days, Price in votes.</summary>
public class SubscriptionOffer { public string ID; public int Period, Price; public float Discount; }
/// <summary>A Photon server the game may connect to; Key is its app ID.</summary>
public class PhotonServer { public string Name, Key; public int MaxOnline; }
public class ChangeLogCategory { public string title = "", color = ""; }
public class ChangeLogLine { public string text = ""; public ChangeLogCategory category = new(); }
public class ChangeLogEntry { public string title = "", version = "", date = "", image = ""; public List<ChangeLogLine> elements = new(); }
/// <summary>The newest release: its version and installer file name (served under /buildercraft/downloads/).</summary>
public class ReleaseInfo { public string Version = "", Installer = ""; public List<string> WindowsVersions = new(), WindowsBuilds = new(); }

/// <summary>The service's configuration and catalogue. Public and mutable so a test can change it
/// (e.g. add today's date to SaleDates); changes take effect on the next request.</summary>
public class Catalogue
{
    public string BackendVersion = "";
    public int VoteRubleRatio = 7, CoinEmeraldRatio = 10, StartCoins, StartEmeralds, MapQuota = 5;
    /// <summary>Owning this store item (or any active subscription) lifts the map quota.</summary>
    public string UnlimitedMapsItem = "infinite_maps";
    /// <summary>Local dates (yyyy-MM-dd) that are sale days; on those the store's discount is at least SaleDiscount.</summary>
    public List<string> SaleDates = new();
    public float SaleDiscount;
    /// <summary>Nicknames that are made admins when they sign up.</summary>
    public List<string> Admins = new();
    /// <summary>Daily bonus by consecutive day of visit (the last one repeats).</summary>
    public List<Reward> Bonuses = new();
    public List<CatalogueItem> Store = new();
    public List<BankOffer> Bank = new();
    public List<SubscriptionOffer> SubscriptionItems = new();
    public List<PhotonServer> Servers = new();
    public List<ChangeLogEntry> ChangeLog = new();
    public ReleaseInfo Release = new();

    public static Catalogue Load(string path) => JsonSerializer.Deserialize<Catalogue>(File.ReadAllText(path), Json.Options);
}

/// <summary>The player's statistics as the game saves them (its UserExtraDataUnsafe).</summary>
public class Stats { public int Experience, BlocksCreated, BlocksDestroyed, ObjectsCreated, ObjectsDestroyed, GameTime, Kills, Deaths, CoinsMax, EmeraldsMax, FPSAverage; }

/// <summary>An account. The nickname is also the sign-in login.</summary>
public class Account
{
    public string ID, Token, Nickname, Color = "", Bio = "", Avatar = "", GameData = "";
    public int Coins, Emeralds, Visits, ClanID;
    public bool IsAdmin;
    public Stats Extra = new();
    /// <summary>Store item ID → expiration (Unix seconds, 0 = forever).</summary>
    public Dictionary<string, long> Purchases = new();
    /// <summary>Subscription ID → expiration (Unix seconds). Filled only by <see cref="GameServer.PaySubscription"/>.</summary>
    public Dictionary<string, long> Subscriptions = new();
    public HashSet<int> VotedMaps = new();
    public string LastVisitDay = "", LastVersion = "", LastPlatform = "", Hardware = "";
    public int BonusStreak;
    public Reward TodayBonus = new();
    internal string Salt = "", PasswordHash = "";
}

public class MapRecord
{
    public int ID, Rating, Views, Selection, ThumbnailVersion;
    public string Owner, Title, Description = "", Color = "", Data = "";
    public bool Published;
    public long Created, PublishedAt;
    public byte[] Thumbnail;
}

public class ClanRecord
{
    public int ID;
    public string Owner, Title, ShortTitle, Description = "", Color = "";
    public long Created;
}

public class BugRecord { public string UserID, Runtime, Version, Location, Message; public long Time; }

static class Json
{
    public static readonly JsonSerializerOptions Options = new()
    {
        IncludeFields = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true,
        NumberHandling = JsonNumberHandling.AllowReadingFromString,
    };
}
