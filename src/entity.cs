/*
 * Serializable records exchanged with the server: a server config with default ratios, the user
 * profile, another user's public profile, a display card, store plans, ownership entries and money
 * amounts. UserEntity builds its CardEntity lazily and rebuilds it when the hash of nickname,
 * color, avatar and clan joined with underscores changes.
 */
using System;
using Forge;
using UnityEngine;

[Serializable]
public class ServerConfig
{
    public int
        VoteRubleRatio = 7,
        CoinEmeraldRatio = 10,
        ServerTime = 0;
    public bool isSaleDay = false;
    public string BackendVersion = "";
}

[Serializable]
public class UserEntity
{
    public string
        ID = "", Group = "",
        Nickname = "nickname", Color = "", Bio = "", Clan = "", FirstName = "John", LastName = "Smith", Avatar = "", City = "",
        GameData = "";
    public int Visits, ClanID;
    public int Experience;
    public int Emeralds, Coins;

    public bool isAdmin, isValidNickname;
    public bool Bonus;
    public Money BonusObject;
    public Money[] Bonuses;

    public CardEntity Card { get { return GetCard(); } }
    CardEntity _card = null;
    int curState;

    CardEntity GetCard()
    {
        // Card returns the same instance across reads until this hash changes. vip is never set
        // here, so a card built here keeps vip false.
        var newState = (Nickname + "_" + Color + "_" + Avatar + "_" + Clan).GetHashCode();
        if (_card == null || curState != newState)
        {
            curState = newState;
            _card = new CardEntity() { nickname = Nickname, color = Color, avatar = Avatar, clan = Clan };
        }

        return _card;
    }
}

[Serializable]
public class UserExtraEntity
{
    public string ID;
    public string Nickname;
    public CardEntity Card;

    public int Experience;
    public int BlocksCreated, BlocksDestroyed, ObjectsCreated, ObjectsDestroyed;
    public int GameTime;
    public int Kills, Deaths;

    public Map[] Maps;
    public UserEntity Profile;

    public bool IsOwned()
    {
        return ID == Secure.ID;
    }
}

[Serializable]
public class CardEntity
{
    public string nickname = "", color = "", avatar = "", clan = "";
    public bool vip = false;

    /// <summary>
    /// When a card is collected, this unloads its avatar image from WebImage, including cards
    /// replaced by GetCard.
    /// </summary>
    ~CardEntity()
    {
        if (!String.IsNullOrEmpty(avatar))
            WebImage.Unload(avatar);
    }

    public Texture GetAvatar()
    {
        if (!String.IsNullOrEmpty(avatar))
            return WebImage.Get(avatar, UIResources.Thumbnail);

        return UIResources.Thumbnail;
    }

    public override string ToString()
    {
        if (String.IsNullOrEmpty(clan))
            return nickname;

        // For example, nickname "Nick" with clan "ABC" gives "Nick [ABC]".
        return nickname + " [" + clan + "]";
    }
}

[Serializable]
public class StoreItemPlan
{
    public int Duration = 0;
    public int
        Coins = 0,
        Emeralds = 0;
    public float Discount = 0, CostRatio = 0;
}

[Serializable]
public class StoreItemOwnership
{
    public string ID;
    public int Expiration;
}

[Serializable]
public class Money
{
    public int Coins = 0, Emeralds = 0;

    public static int CalcPrice(int price, float discount)
    {
        // Discount is a fraction, and the discounted price is rounded up. Price 99 with discount
        // 0.25 gives ceil(74.25) = 75.
        return (int)Mathf.Ceil(price * (1 - discount));
    }
}
