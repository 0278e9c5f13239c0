/*
 * Loads a KeySet from the user's base64-encoded game data and saves it back the same way before
 * calling the save API.
 */
using System;
using GeoEngine;

public class GameData
{
    public static KeySet Instance { get; private set; } = new KeySet();

    public static void Load()
    {
        string gameData = Global.User.GameData;

        try
        {
            gameData = Data.DecodeBase64String(gameData);
            Instance = KeySet.Parse(gameData, '¡');
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("GameData.Load: " + e.ToString());
        }
    }

    public static void Save()
    {
        string gameData = Instance.ToString();

        gameData = Data.EncodeBase64String(gameData);
        Global.User.GameData = gameData;

        APIMethods.SaveGameData();
    }
}
