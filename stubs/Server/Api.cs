// Stands in for the game's web service: the API methods of receiver.php, each answering with the reply
// its caller in APIMethods.cs / WebAPI/*.cs parses (plain codes, or JSON with the field names of the
// game's [Serializable] classes: public fields, enums as numbers), computed from the stored state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace WebService;

public partial class GameServer
{
    /// <summary>What the game's account.get caller takes as a rejected session.</summary>
    const string AuthError = "Authorization error";
    const int TextLimit = 1024;

    readonly Dictionary<string, Account> accounts = new();
    readonly Dictionary<int, MapRecord> maps = new();
    readonly Dictionary<int, ClanRecord> clans = new();
    readonly List<BugRecord> bugs = new();
    int accountSeq, mapSeq, clanSeq;

    Dictionary<string, Func<Request, string>> open, authed;

    sealed class Request
    {
        public Dictionary<string, string> Form;
        public DateTimeOffset Time;
        public long Now => Time.ToUnixTimeSeconds();
        public Account User;
        public string this[string key] => Form.TryGetValue(key, out var v) && v != null ? v : "";
        public int Int(string key, int fallback = 0) => int.TryParse(this[key], out var v) ? v : fallback;
    }

    void InitMethods()
    {
        // Methods that answer without a session (they still see the caller when ID/Token are valid).
        open = new()
        {
            ["account.signUp"] = SignUp,
            ["account.signIn"] = SignIn,
            ["account.loginWithSession"] = r => "Failed", // no social-network sign-in page exists here to bind a session
            ["users.get"] = GetUser,
            ["users.getTop"] = GetUsersTop,
            ["maps.get"] = GetMap,
            ["maps.getTop"] = GetMapsTop,
            ["clans.get"] = GetClan,
            ["clans.getTop"] = GetClansTop,
            ["utils.getChangeLog"] = r => JsonSerializer.Serialize(Catalogue.ChangeLog, Json.Options),
            ["bugs.report"] = ReportBug,
        };
        // Methods that need the session (ID + Token).
        authed = new()
        {
            ["account.get"] = GetAccount,
            ["account.changeNickname"] = ChangeNickname,
            ["account.changePassword"] = r => r["Password"].Length is > 0 and <= 50 ? Do(() => SetPassword(r.User, r["Password"]), "0") : "1",
            ["account.generatePassword"] = GeneratePassword,
            ["account.convertMoney"] = ConvertMoney,
            ["account.saveGameData"] = SaveGameData,
            ["account.saveExtraData"] = SaveExtraData,
            ["account.setBio"] = r => r["Text"].Length <= TextLimit ? Do(() => r.User.Bio = r["Text"], "1") : "0",
            ["store.purchaseItem"] = PurchaseItem,
            ["maps.create"] = CreateMap,
            ["maps.save"] = SaveMap,
            ["maps.rename"] = RenameMap,
            ["maps.delete"] = DeleteMap,
            ["maps.publish"] = r => OwnMap(r) is { } m ? Do(() => { if (!m.Published) m.PublishedAt = r.Now; m.Published = true; }, "1") : "0",
            ["maps.unpublish"] = r => OwnMap(r) is { } m ? Do(() => m.Published = false, "1") : "0",
            ["maps.setDescription"] = r => OwnMap(r) is { } m && r["Text"].Length <= TextLimit ? Do(() => m.Description = r["Text"], "1") : "0",
            ["maps.vote"] = VoteMap,
            ["maps.setSelection"] = SetMapSelection,
            ["clans.create"] = CreateClan,
            ["clans.edit"] = EditClan,
            ["clans.delete"] = DeleteClan,
            ["clans.setDescription"] = SetClanDescription,
            ["utils.pushHardware"] = PushHardware,
        };
    }

    static string Do(Action action, string reply) { action(); return reply; }

    string Dispatch(Dictionary<string, string> form)
    {
        var r = new Request { Form = form, Time = Clock() };
        r.User = FindAccount(r["ID"]) is { } a && r["Token"] != "" && a.Token == r["Token"] ? a : null;
        string method = r["method"];
        if (open.TryGetValue(method, out var run)) return run(r);
        if (!authed.TryGetValue(method, out run)) return "Unknown method";
        // A rejected session: "Authorization error", except where the caller would take any other
        // text for a success payload (purchaseItem parses it as JSON; maps.save as an integer).
        if (r.User == null) return method is "store.purchaseItem" or "maps.save" ? "0" : AuthError;
        return run(r);
    }

    // ---------------- accounts ----------------

    static readonly Regex NicknameRule = new("^[A-Za-z0-9_\\-А-Яа-яЁё]{3,40}\\z");
    static readonly Regex ColorRule = new("^(#([0-9a-fA-F]{3}|[0-9a-fA-F]{6}))?\\z");
    static readonly Regex ShortTitleRule = new("^[A-Za-z0-9А-Яа-яЁё]{2,5}\\z");

    Account FindAccount(string id) => id != null && accounts.TryGetValue(id, out var a) ? a : null;
    Account ByNickname(string nick) => accounts.Values.FirstOrDefault(a => string.Equals(a.Nickname, nick, StringComparison.OrdinalIgnoreCase));
    string Nickname(string id) => FindAccount(id)?.Nickname ?? "";

    static string Hash(string salt, string password) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt + ":" + password)));

    static void SetPassword(Account a, string password)
    {
        a.Salt = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
        a.PasswordHash = Hash(a.Salt, password);
    }

    Account SignUpAccount(string nickname, string password, out string code)
    {
        code = nickname == "" || password == "" ? "Empty"
            : !NicknameRule.IsMatch(nickname) ? "NicknameInvalid"
            : ByNickname(nickname) != null ? "NicknameTaken" : null;
        if (code != null) return null;
        var a = new Account
        {
            ID = "std_" + ++accountSeq,
            Token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(),
            Nickname = nickname,
            Coins = Catalogue.StartCoins,
            Emeralds = Catalogue.StartEmeralds,
            IsAdmin = Catalogue.Admins.Any(n => string.Equals(n, nickname, StringComparison.OrdinalIgnoreCase)),
        };
        SetPassword(a, password);
        accounts[a.ID] = a;
        return a;
    }

    static string ClientData(Account a) => new JsonObject { ["ID"] = a.ID, ["Token"] = a.Token }.ToJsonString(Json.Options);

    string SignUp(Request r) => SignUpAccount(r["Login"], r["Password"], out var code) is { } a ? ClientData(a) : code;

    string SignIn(Request r)
    {
        if (r["Login"] == "" || r["Password"] == "") return "Empty";
        var a = ByNickname(r["Login"]);
        return a != null && a.PasswordHash == Hash(a.Salt, r["Password"]) ? ClientData(a) : "WrongPassword";
    }

    string GetAccount(Request r)
    {
        var a = r.User;
        a.LastVersion = r["Version"];
        a.LastPlatform = r["RuntimePlatform"];
        // The first visit of a day pays the daily bonus: the next step of the ladder after a visit
        // yesterday, else its first step.
        string today = Day(r.Time), yesterday = Day(r.Time.AddDays(-1));
        bool bonus = false;
        if (a.LastVisitDay != today)
        {
            a.Visits++;
            a.BonusStreak = a.LastVisitDay == yesterday ? a.BonusStreak + 1 : 0;
            a.LastVisitDay = today;
            if (Catalogue.Bonuses.Count > 0)
            {
                var b = Catalogue.Bonuses[Math.Min(a.BonusStreak, Catalogue.Bonuses.Count - 1)];
                a.TodayBonus = new Reward { Coins = b.Coins, Emeralds = b.Emeralds };
                a.Coins += b.Coins;
                a.Emeralds += b.Emeralds;
                bonus = true;
            }
        }
        var user = UserJson(a, true);
        user["Bonus"] = bonus;
        return new JsonObject
        {
            ["ServerConfig"] = new JsonObject
            {
                ["VoteRubleRatio"] = Catalogue.VoteRubleRatio,
                ["CoinEmeraldRatio"] = Catalogue.CoinEmeraldRatio,
                ["ServerTime"] = r.Now,
                ["isSaleDay"] = IsSaleDay(r),
                ["BackendVersion"] = Catalogue.BackendVersion,
            },
            ["User"] = user,
            ["Extra"] = JsonSerializer.SerializeToNode(a.Extra, Json.Options),
            ["Maps"] = JArray(maps.Values.Where(m => m.Owner == a.ID).OrderByDescending(m => m.ID).Select(m => MapJson(m, false))),
            ["Store"] = JArray(Catalogue.Store.Select(i => new JsonObject
            {
                ["ID"] = i.ID,
                ["Plans"] = JArray(i.Plans.Select(p => new JsonObject
                {
                    ["Duration"] = p.Duration, ["Coins"] = p.Coins, ["Emeralds"] = p.Emeralds,
                    ["Discount"] = Discount(p, r), ["CostRatio"] = p.CostRatio,
                })),
            })),
            ["Bank"] = JsonSerializer.SerializeToNode(Catalogue.Bank, Json.Options),
            ["SubscriptionItems"] = JsonSerializer.SerializeToNode(Catalogue.SubscriptionItems, Json.Options),
            ["PurchasedItems"] = JArray(a.Purchases.Where(p => p.Value == 0 || p.Value > r.Now)
                .Select(p => new JsonObject { ["ID"] = p.Key, ["Expiration"] = p.Value })),
            ["ActiveSubscriptions"] = JArray(ActiveSubscriptions(a, r).Select(s => JsonValue.Create(s))),
            ["VotedMaps"] = JArray(a.VotedMaps.Where(maps.ContainsKey).Select(id => JsonValue.Create(id))),
            ["Servers"] = JsonSerializer.SerializeToNode(Catalogue.Servers, Json.Options),
        }.ToJsonString(Json.Options);
    }

    static string Day(DateTimeOffset t) => t.ToString("yyyy-MM-dd");
    bool IsSaleDay(Request r) => Catalogue.SaleDates.Contains(Day(r.Time));
    float Discount(CataloguePlan p, Request r) => IsSaleDay(r) ? Math.Max(p.Discount, Catalogue.SaleDiscount) : p.Discount;
    /// <summary>The game's Money.CalcPrice.</summary>
    static int Price(int price, float discount) => (int)MathF.Ceiling(price * (1 - discount));
    static IEnumerable<string> ActiveSubscriptions(Account a, Request r) => a.Subscriptions.Where(s => s.Value > r.Now).Select(s => s.Key);
    bool Owns(Account a, string item, Request r) =>
        a.Purchases.TryGetValue(item, out var until) && (until == 0 || until > r.Now);

    string ChangeNickname(Request r)
    {
        string nick = r["Nickname"], color = r["Color"];
        if (!NicknameRule.IsMatch(nick) || !ColorRule.IsMatch(color)) return "1";
        if (ByNickname(nick) is { } other && other != r.User) return "2";
        r.User.Nickname = nick;
        r.User.Color = color;
        return "0";
    }

    string GeneratePassword(Request r)
    {
        const string chars = "abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        var password = new string(Enumerable.Range(0, 10).Select(_ => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
        SetPassword(r.User, password);
        return password;
    }

    /// <summary>Emeralds → coins at CoinEmeraldRatio; the reply is the new coin total, "0" when refused.</summary>
    string ConvertMoney(Request r)
    {
        int emeralds = r.Int("Emeralds");
        if (emeralds <= 0 || r.User.Emeralds < emeralds) return "0";
        r.User.Emeralds -= emeralds;
        r.User.Coins += emeralds * Catalogue.CoinEmeraldRatio;
        return r.User.Coins.ToString();
    }

    static bool IsBase64(string s) => Convert.TryFromBase64String(s, new byte[s.Length], out _);

    string SaveGameData(Request r)
    {
        string data = r["Data"];
        if (data.Length > 1 << 20 || !IsBase64(data)) return "0";
        r.User.GameData = data;
        return "1";
    }

    /// <summary>Data is base64 of the stats' JSON; Hash is SHA256("Data_ID_Token") as the game computes it.</summary>
    string SaveExtraData(Request r)
    {
        var a = r.User;
        string data = r["Data"];
        string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes($"{data}_{a.ID}_{a.Token}")));
        if (!string.Equals(hash, r["Hash"], StringComparison.OrdinalIgnoreCase)) return "0";
        try { a.Extra = JsonSerializer.Deserialize<Stats>(Encoding.UTF8.GetString(Convert.FromBase64String(data)), Json.Options) ?? a.Extra; }
        catch (Exception) { return "0"; }
        return "1";
    }

    string PushHardware(Request r)
    {
        try
        {
            string json = Encoding.UTF8.GetString(Convert.FromBase64String(r["HardwareData"]));
            if (JsonNode.Parse(json) is not JsonObject) return "0";
            r.User.Hardware = json;
            return "1";
        }
        catch (Exception) { return "0"; }
    }

    string ReportBug(Request r)
    {
        if (r["message"].Trim() == "" || r["message"].Length > 65536) return "0";
        bugs.Add(new BugRecord
        {
            UserID = r.User?.ID ?? "", Runtime = r["runtime"], Version = r["version"],
            Location = r["location"], Message = r["message"], Time = r.Now,
        });
        return "1";
    }

    // ---------------- store ----------------

    /// <summary>Buys a plan of a store item with in-game coins and emeralds. "0" when the item or
    /// plan is unknown, the item is already owned, or the balance is short.</summary>
    string PurchaseItem(Request r)
    {
        var a = r.User;
        var item = Catalogue.Store.Find(i => i.ID == r["ItemID"]);
        var plan = item?.Plans.Find(p => p.Duration == r.Int("Duration", -1));
        if (plan == null || Owns(a, item.ID, r)) return "0";
        float discount = Discount(plan, r);
        int coins = Price(plan.Coins, discount), emeralds = Price(plan.Emeralds, discount);
        if (a.Coins < coins || a.Emeralds < emeralds) return "0";
        a.Coins -= coins;
        a.Emeralds -= emeralds;
        long expiration = plan.Duration == 0 ? 0 : r.Now + plan.Duration;
        a.Purchases[item.ID] = expiration;
        return new JsonObject
        {
            ["Balance"] = new JsonObject { ["Coins"] = a.Coins, ["Emeralds"] = a.Emeralds },
            ["ItemOwnership"] = new JsonObject { ["ID"] = item.ID, ["Expiration"] = expiration },
        }.ToJsonString(Json.Options);
    }

    // ---------------- users ----------------

    string ClanTag(Account a) => clans.TryGetValue(a.ClanID, out var c) ? c.ShortTitle : "";

    JsonObject Card(Account a, Request r) => new()
    {
        ["nickname"] = a.Nickname, ["color"] = a.Color, ["avatar"] = a.Avatar, ["clan"] = ClanTag(a),
        ["vip"] = ActiveSubscriptions(a, r).Any(),
    };

    /// <summary>The game's UserEntity; balances and game data only for the account's own view.</summary>
    JsonObject UserJson(Account a, bool own) => new()
    {
        ["ID"] = a.ID, ["Group"] = a.IsAdmin ? "admin" : "user", ["Nickname"] = a.Nickname, ["Color"] = a.Color,
        ["Bio"] = a.Bio, ["Clan"] = ClanTag(a), ["FirstName"] = "", ["LastName"] = "", ["Avatar"] = a.Avatar,
        ["City"] = "", ["GameData"] = own ? a.GameData : "", ["Visits"] = a.Visits, ["ClanID"] = a.ClanID,
        ["Experience"] = a.Extra.Experience, ["Emeralds"] = own ? a.Emeralds : 0, ["Coins"] = own ? a.Coins : 0,
        ["isAdmin"] = a.IsAdmin, ["isValidNickname"] = NicknameRule.IsMatch(a.Nickname ?? ""), ["Bonus"] = false,
        ["BonusObject"] = new JsonObject { ["Coins"] = own ? a.TodayBonus.Coins : 0, ["Emeralds"] = own ? a.TodayBonus.Emeralds : 0 },
        ["Bonuses"] = own ? JsonSerializer.SerializeToNode(Catalogue.Bonuses, Json.Options) : new JsonArray(),
    };

    /// <summary>The game's UserExtraEntity; Maps holds the published maps when asked for.</summary>
    JsonObject ProfileJson(Account a, bool withMaps, Request r) => new()
    {
        ["ID"] = a.ID, ["Nickname"] = a.Nickname, ["Card"] = Card(a, r),
        ["Experience"] = a.Extra.Experience, ["BlocksCreated"] = a.Extra.BlocksCreated, ["BlocksDestroyed"] = a.Extra.BlocksDestroyed,
        ["ObjectsCreated"] = a.Extra.ObjectsCreated, ["ObjectsDestroyed"] = a.Extra.ObjectsDestroyed,
        ["GameTime"] = a.Extra.GameTime, ["Kills"] = a.Extra.Kills, ["Deaths"] = a.Extra.Deaths,
        ["Maps"] = withMaps ? JArray(maps.Values.Where(m => m.Owner == a.ID && m.Published).OrderByDescending(m => m.ID).Select(m => MapJson(m, false))) : new JsonArray(),
        ["Profile"] = UserJson(a, false),
    };

    /// <summary>Not found: a message, which the caller's JSON parse turns into its error callback.</summary>
    string GetUser(Request r) => FindAccount(r["user_id"]) is { } a ? ProfileJson(a, true, r).ToJsonString(Json.Options) : "Пользователь не найден";

    string GetUsersTop(Request r) => JArray(accounts.Values
        .OrderByDescending(a => a.Extra.Experience).ThenByDescending(a => a.Extra.GameTime).ThenBy(a => int.Parse(a.ID.Substring(4)))
        .Skip(Math.Max(0, r.Int("offset"))).Take(Math.Clamp(r.Int("count", 100), 0, 200))
        .Select(a => ProfileJson(a, false, r))).ToJsonString(Json.Options);

    // ---------------- maps ----------------

    /// <summary>The game's Map; Data only when asked for. Thumbnail is a path the game puts after its host.</summary>
    JsonObject MapJson(MapRecord m, bool withData) => new()
    {
        ["ID"] = m.ID, ["Owner"] = m.Owner, ["Title"] = m.Title, ["Description"] = m.Description, ["Color"] = m.Color,
        ["Rating"] = m.Rating, ["Views"] = m.Views, ["Published"] = m.Published, ["OwnerNickname"] = Nickname(m.Owner),
        ["Thumbnail"] = m.Thumbnail == null ? "" : $"{ThumbnailsPath}{m.ID}.png?v={m.ThumbnailVersion}",
        ["MapFile"] = "", ["Data"] = withData ? m.Data : "", ["Selection"] = m.Selection,
        ["MapSize"] = Encoding.UTF8.GetByteCount(m.Data),
    };

    MapRecord MapOf(Request r) => maps.TryGetValue(r.Int("MapID"), out var m) ? m : null;
    MapRecord OwnMap(Request r) => MapOf(r) is { } m && m.Owner == r.User.ID ? m : null;

    /// <summary>Any map by ID (a room's players load the owner's map); a look by someone else counts as a view.</summary>
    string GetMap(Request r)
    {
        if (MapOf(r) is not { } m) return "0";
        if (r.User?.ID != m.Owner) m.Views++;
        return MapJson(m, r["WithData"] == "1").ToJsonString(Json.Options);
    }

    /// <summary>Filter 0: published within FilterArg seconds, by rating; 1: newest; 2: search in
    /// title and author; 3: editors' choice; 4: official; 5: candidates (admins only).</summary>
    string GetMapsTop(Request r)
    {
        var published = maps.Values.Where(m => m.Published);
        string arg = r["FilterArg"].Trim();
        IEnumerable<MapRecord> list;
        switch (r.Int("Filter", -1))
        {
            case 0:
                long window = r.Int("FilterArg");
                list = published.Where(m => window <= 0 || r.Now - m.PublishedAt <= window);
                break;
            case 1: list = published.OrderByDescending(m => m.PublishedAt).ThenByDescending(m => m.ID); break;
            case 2:
                list = arg == "" ? Enumerable.Empty<MapRecord>() : published.Where(m =>
                    m.Title.Contains(arg, StringComparison.OrdinalIgnoreCase) || Nickname(m.Owner).Contains(arg, StringComparison.OrdinalIgnoreCase));
                break;
            case 3: list = published.Where(m => m.Selection == 1); break;
            case 4: list = published.Where(m => m.Selection == 2); break;
            case 5:
                if (r.User?.IsAdmin != true) return "0";
                list = maps.Values.Where(m => m.Selection == 3);
                break;
            default: return "0";
        }
        if (r.Int("Filter") != 1) list = list.OrderByDescending(m => m.Rating).ThenByDescending(m => m.ID);
        return JArray(list.Skip(Math.Max(0, r.Int("Offset"))).Take(Math.Clamp(r.Int("Number", 60), 0, 200))
            .Select(m => MapJson(m, false))).ToJsonString(Json.Options);
    }

    int MapQuota(Account a, Request r) =>
        Owns(a, Catalogue.UnlimitedMapsItem, r) || ActiveSubscriptions(a, r).Any() ? int.MaxValue : Catalogue.MapQuota;

    static bool ValidTitle(string t) => t.Trim().Length is > 0 and <= 40;

    string CreateMap(Request r)
    {
        string title = r["Title"].Trim();
        if (!ValidTitle(title) || !ColorRule.IsMatch(r["Color"])) return "0";
        if (maps.Values.Count(m => m.Owner == r.User.ID) >= MapQuota(r.User, r)) return "0";
        var m = new MapRecord { ID = ++mapSeq, Owner = r.User.ID, Title = title, Color = r["Color"], Created = r.Now };
        maps[m.ID] = m;
        return MapJson(m, false).ToJsonString(Json.Options);
    }

    /// <summary>Hash is SHA256 of Data; ThumbnailData (optional) is base64 of a PNG.</summary>
    string SaveMap(Request r)
    {
        if (OwnMap(r) is not { } m) return "0";
        string data = r["Data"];
        if (data.Length > 32 << 20) return "0";
        string hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(data)));
        if (!string.Equals(hash, r["Hash"], StringComparison.OrdinalIgnoreCase)) return "0";
        m.Data = data;
        if (r.Form.ContainsKey("ThumbnailData"))
        {
            try { m.Thumbnail = Convert.FromBase64String(r["ThumbnailData"]); m.ThumbnailVersion++; }
            catch (FormatException) { }
        }
        return "1";
    }

    string RenameMap(Request r)
    {
        if (OwnMap(r) is not { } m || !ValidTitle(r["Title"]) || !ColorRule.IsMatch(r["Color"])) return "0";
        m.Title = r["Title"].Trim();
        m.Color = r["Color"];
        return "1";
    }

    string DeleteMap(Request r)
    {
        if (OwnMap(r) is not { } m) return "0";
        maps.Remove(m.ID);
        foreach (var a in accounts.Values) a.VotedMaps.Remove(m.ID);
        return "1";
    }

    /// <summary>One vote per player for a published map of someone else.</summary>
    string VoteMap(Request r)
    {
        if (MapOf(r) is not { } m || !m.Published || m.Owner == r.User.ID || !r.User.VotedMaps.Add(m.ID)) return "0";
        m.Rating++;
        return "1";
    }

    /// <summary>Admins set any selection; an owner may put a Default map forward as a Candidate.
    /// The reply is the map's selection afterwards (unchanged when refused), as a number.</summary>
    string SetMapSelection(Request r)
    {
        if (MapOf(r) is not { } m) return "Failed";
        int wanted = r.Int("Selection", -1);
        bool allowed = wanted is >= 0 and <= 3 &&
            (r.User.IsAdmin || (m.Owner == r.User.ID && m.Selection == 0 && wanted == 3));
        if (allowed) m.Selection = wanted;
        return m.Selection.ToString();
    }

    // ---------------- clans ----------------

    IEnumerable<Account> Members(ClanRecord c) => accounts.Values.Where(a => a.ClanID == c.ID)
        .OrderByDescending(a => a.Extra.Experience).ThenBy(a => a.ID);

    int ClanRating(ClanRecord c) => Members(c).Sum(a => a.Extra.Experience);

    /// <summary>The game's ClanEntity; Rating is the members' total experience.</summary>
    JsonObject ClanJson(ClanRecord c, bool withMembers, Request r)
    {
        var members = Members(c).ToList();
        return new JsonObject
        {
            ["ID"] = c.ID, ["Owner"] = c.Owner, ["OwnerNickname"] = Nickname(c.Owner), ["Title"] = c.Title,
            ["ShortTitle"] = c.ShortTitle, ["Description"] = c.Description, ["Color"] = c.Color, ["Date"] = c.Created,
            ["MembersCount"] = members.Count, ["Rating"] = members.Sum(a => a.Extra.Experience),
            ["Members"] = withMembers ? JArray(members.Select(a => ProfileJson(a, false, r))) : new JsonArray(),
        };
    }

    ClanRecord ClanOf(Request r, string key) => clans.TryGetValue(r.Int(key), out var c) ? c : null;

    // Refusals are plain messages: the caller's JSON parse fails and passes them to its error callback.
    string GetClan(Request r) => ClanOf(r, "clan_id") is { } c ? ClanJson(c, true, r).ToJsonString(Json.Options) : "Клан не найден";

    string GetClansTop(Request r) => JArray(clans.Values
        .OrderByDescending(ClanRating).ThenByDescending(c => Members(c).Count()).ThenBy(c => c.ID)
        .Skip(Math.Max(0, r.Int("offset"))).Take(Math.Clamp(r.Int("count", 100), 0, 200))
        .Select(c => ClanJson(c, false, r))).ToJsonString(Json.Options);

    /// <summary>Checks the clan form; null when it is fine, else the message to show.</summary>
    string ClanFormError(Request r, ClanRecord self)
    {
        string title = r["title"].Trim(), tag = r["short_title"].Trim();
        if (title.Length is < 3 or > 40) return "Название клана должно быть от 3 до 40 символов";
        if (!ShortTitleRule.IsMatch(tag)) return "Короткое название: от 2 до 5 букв или цифр";
        if (r["description"].Length > TextLimit) return "Слишком длинное описание";
        if (!ColorRule.IsMatch(r["color"])) return "Неверный цвет";
        if (clans.Values.Any(c => c != self && (string.Equals(c.Title, title, StringComparison.OrdinalIgnoreCase)
            || string.Equals(c.ShortTitle, tag, StringComparison.OrdinalIgnoreCase)))) return "Это название уже занято";
        return null;
    }

    void FillClan(ClanRecord c, Request r)
    {
        c.Title = r["title"].Trim();
        c.ShortTitle = r["short_title"].Trim();
        c.Description = r["description"];
        c.Color = r["color"];
    }

    string CreateClan(Request r)
    {
        if (clans.ContainsKey(r.User.ClanID)) return "Вы уже состоите в клане";
        if (ClanFormError(r, null) is { } error) return error;
        var c = new ClanRecord { ID = ++clanSeq, Owner = r.User.ID, Created = r.Now };
        FillClan(c, r);
        clans[c.ID] = c;
        r.User.ClanID = c.ID;
        return ClanJson(c, true, r).ToJsonString(Json.Options);
    }

    string EditClan(Request r)
    {
        if (ClanOf(r, "clan_id") is not { } c) return "Клан не найден";
        if (c.Owner != r.User.ID) return "Изменять клан может только его основатель";
        if (ClanFormError(r, c) is { } error) return error;
        FillClan(c, r);
        return ClanJson(c, true, r).ToJsonString(Json.Options);
    }

    string DeleteClan(Request r)
    {
        if (ClanOf(r, "clan_id") is not { } c || c.Owner != r.User.ID) return "0";
        foreach (var a in accounts.Values.Where(a => a.ClanID == c.ID)) a.ClanID = 0;
        clans.Remove(c.ID);
        return "1";
    }

    string SetClanDescription(Request r)
    {
        if (ClanOf(r, "ClanID") is not { } c || c.Owner != r.User.ID || r["Text"].Length > TextLimit) return "0";
        c.Description = r["Text"];
        return "1";
    }

    // ---------------- updater ----------------

    /// <summary>The game's VersionInfo for the newest release, with the installer's URL on this host.</summary>
    string VersionInfo(string origin) => new JsonObject
    {
        ["Version"] = Catalogue.Release.Version,
        ["URL"] = origin + DownloadsPath,
        ["InstallerURL"] = origin + DownloadsPath + Catalogue.Release.Installer,
        ["WindowsVersions"] = JsonSerializer.SerializeToNode(Catalogue.Release.WindowsVersions, Json.Options),
        ["WindowsBuilds"] = JsonSerializer.SerializeToNode(Catalogue.Release.WindowsBuilds, Json.Options),
    }.ToJsonString(Json.Options);

    static JsonArray JArray(IEnumerable<JsonNode> items) => new(items.ToArray());
}
