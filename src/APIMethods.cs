/*
 * Wraps each server operation the game uses (account, users, store, maps, utilities) in a static
 * method that builds a string-to-string argument dictionary and hands it to Web.CallMethod with a
 * success callback and, for some calls, an error callback. Replies arrive as plain strings: either
 * a short status code such as "0", "1" or a named code, or a JSON body parsed with JsonUtility or
 * JsonHelper. Successful replies are written into shared state on Global (user data, the account's
 * map list, voted maps, game-ready flags) or on the entity object passed in, before the caller's
 * callback runs. Many methods return at once while Web.IsBusy is true, and in that case none of
 * their callbacks ever fire.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class APIMethods
{
    /// <summary>
    /// Sends the build version and platform name, then treats any reply other than the
    /// "Authorization error" text as the account JSON. The error callback sets the game-error flags
    /// so the UI can show the transport message.
    /// </summary>
    public static void GetAccount()
    {
        Web.CallMethod("account.get", new Dictionary<string, string>()
        {
            ["Version"] = Global.BuildSettings.Version,
            ["RuntimePlatform"] = Application.platform.ToString()
        },
        (data) =>
        {
            Debug.Log(data);

            if (data != "Authorization error")
            {
                // UserData must be assigned before Apply runs, because Apply is called on the
                // newly parsed object held in Global.
                Global.UserData = UserDataObject.FromJSON(data);
                Global.UserData.Apply();

                if (UpdaterCore.IsSupported)
                {
                    // The version check runs asynchronously and is not awaited, so the game is
                    // marked ready below before its callback fires.
                    UpdaterCore.GetVersionInfo((version) => 
                    {
                        if (UpdaterCore.HasNewVersion)
                        {
                            Debug.Log("New version: " + version.Version);
                        }
                    });
                }
                    
                // All three flags are set together, so an earlier failed attempt's error state and
                // text are cleared on success.
                Global.isGameReady = true;
                Global.isGameError = false;
                Global.GameErrorText = "";

            }
            else
            {
                // The stored credentials are cleared first, and only then is the sign-in flow
                // started again.
                Secure.Logout();
                Secure.CallAuthData();
            }
        },
        (data) =>
        {
            Debug.Log("Error: " + data);
            Global.isGameReady = false;
            Global.isGameError = true;
            Global.GameErrorText = data;
        });
    }

    /// <summary>
    /// Replies "Empty" and "WrongPassword" become fixed messages for the caller. Any other reply is
    /// taken as the client session data. When Web.IsBusy is true, the method returns without
    /// calling onError.
    /// </summary>
    public static void SignIn(string Login, string Password, Action<string> onError)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("account.signIn", new Dictionary<string, string>()
        {
            ["Login"] = Login,
            ["Password"] = Password
        },
        (data) =>
        {
            switch (data)
            {
                case "Empty":
                    onError("Не должно быть пустых полей");
                    break;

                case "WrongPassword":
                    onError("Неверный пароль или ник");
                    break;

                // Any unrecognised reply, not only a well-formed one, reaches
                // Secure.SetClientData.
                default:
                    Secure.SetClientData(data);
                    break;
            }
        },
        (data) =>
        {
            Debug.Log("Error: " + data);
            // A transport error goes to the caller, who shows it and lets the user try again.
            onError(data);
        });
    }

    /// <summary>
    /// Works like SignIn but also maps "NicknameInvalid" and "NicknameTaken" to their own messages
    /// before treating the remaining replies as session data.
    /// </summary>
    public static void SignUp(string Login, string Password, Action<string> onError)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("account.signUp", new Dictionary<string, string>()
        {
            ["Login"] = Login,
            ["Password"] = Password
        },
        (data) =>
        {
            switch (data)
            {
                case "Empty":
                    onError("Не должно быть пустых полей");
                    break;

                case "NicknameInvalid":
                    onError("Ник должен быть в пределах 3-40 символов, содержать буквы, цифры и _");
                    break;

                case "NicknameTaken":
                    onError("Этот ник уже занят");
                    break;

                case "WrongPassword":
                    onError("Неверный пароль или ник");
                    break;

                default:
                    Secure.SetClientData(data);
                    break;
            }
        },
        (data) =>
        {
            Debug.Log("Error: " + data);
            // A transport error goes to the caller, in the same way as SignIn.
            onError(data);
        });
    }

    /// <summary>
    /// Has no IsBusy guard, so it sends even while another request is in flight. The integer
    /// session is sent as its decimal text, for example 1234 becomes "1234".
    /// </summary>
    public static void LoginWithSession(int session, Action<string> onFail)
    {
        Web.CallMethod("account.loginWithSession", new Dictionary<string, string>()
        {
            ["Session"] = session.ToString()
        },
        (data) =>
        {
            if (data == "Failed")
            {
                onFail("Не должно быть пустых полей");
            }
            else
            {
                Secure.SetClientData(data);
            }
        },
        (data) =>
        {
            Debug.Log("Error: " + data);
            onFail(data);
        });
    }

    /// <summary>
    /// Only the reply "0" counts as success. Any other reply is just logged. There is no error
    /// callback, so a transport failure never reaches the caller.
    /// </summary>
    public static void ChangePassword(string Password, Action onDone)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("account.changePassword", new Dictionary<string, string>()
        {
            ["Password"] = Password
        },
        (data) =>
        {
            Debug.Log(data);

            if (data == "0")
            {
                if (onDone != null)
                    onDone();
            }
        });
    }

    /// <summary>
    /// Sends an empty argument set and passes the raw reply string to onDone unchanged.
    /// </summary>
    public static void GeneratePassword(Action<string> onDone)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("account.generatePassword", new Dictionary<string, string>() { },
        (data) =>
        {
            if (onDone != null)
                onDone(data);
        });
    }

    /// <summary>
    /// Reply "0" means the change succeeded, "1" means the nickname was rejected and "2" means it
    /// is taken. Any other reply fires no callback.
    /// </summary>
    public static void ChangeNickname(string newNickname, string newColor, Action onDone, Action onInvalid, Action onEngaged)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("account.changeNickname", new Dictionary<string, string>()
        {
            ["Nickname"] = newNickname,
            ["Color"] = newColor
        },
        (data) =>
        {
            Debug.Log(data);

            if (data == "0")
            {
                // The local user is updated before onDone runs, so the handler already sees the
                // new nickname and color.
                Global.User.Nickname = newNickname;
                Global.User.Color = newColor;

                if (onDone != null)
                    onDone();
            }

            if (data == "1")
            {
                if (onInvalid != null)
                    onInvalid();
            }

            if (data == "2")
            {
                if (onEngaged != null)
                    onEngaged();
            }
        });
    }

    /// <summary>
    /// A reply of "0" means nothing was converted. Any other reply is the new coin total, and the
    /// emeralds spent are subtracted locally. For example, converting 10 emeralds with reply "1500"
    /// sets Coins to 1500 and lowers Emeralds by 10.
    /// </summary>
    public static void ConvertMoney(int Emeralds)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("account.convertMoney", new Dictionary<string, string>()
        {
            ["Emeralds"] = Emeralds.ToString()
        },
        (data) =>
        {
            Debug.Log(data);

            if (data != "0")
            {
                try
                {
                    // If the reply is not a number, int.Parse throws before Emeralds is touched,
                    // so the swallowed exception leaves both balances unchanged.
                    Global.User.Coins = int.Parse(data);
                    Global.User.Emeralds -= Emeralds;
                }
                catch { }
            }
        });
    }

    /// <summary>
    /// Fire-and-forget upload of the serialized game data, with no busy guard and no callback to
    /// the caller.
    /// </summary>
    public static void SaveGameData()
    {
        Web.CallMethod("account.saveGameData", new Dictionary<string, string>()
        {
            ["Data"] = Global.User.GameData
        },
        (data) =>
        {
            Debug.Log(data);
        });
    }

    public static void SaveExtraData()
    {
        // The JSON is sent as Base64 of its UTF-8 bytes, so any characters survive the form
        // encoding.
        string jsonString = Global.ExtraData.Encode();
        string base64string = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonString));

        // The hash covers the exact Base64 text sent, joined with the session ID and token by
        // underscores, in the form "<base64>_<ID>_<Token>".
        string hash = Secure.SHA256(string.Format("{0}_{1}_{2}", base64string, Secure.ID, Secure.Token));

        Web.CallMethod("account.saveExtraData", new Dictionary<string, string>()
        {
            ["Data"] = base64string,
            ["Hash"] = hash
        },
        (data) =>
        {
            Debug.Log(data);
        });
    }

    /// <summary>
    /// The reply must parse as an integer. 1 means accepted and updates user.Bio, while any other
    /// integer reports false. A non-numeric reply reaches onError as, for example,
    /// "FormatException: &lt;reply&gt;".
    /// </summary>
    public static void SetUserBio(UserEntity user, string text, Action<bool> onResponse, Action<string> onError = null)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("account.setBio", new Dictionary<string, string>()
        {
            ["Text"] = text
        },
        (data) =>
        {
            try
            {
                bool result = (int.Parse(data) == 1);

                if (result)
                    user.Bio = text;

                // onResponse runs inside the try, so an exception it throws is also reported
                // through onError.
                if (onResponse != null)
                    onResponse(result);
            }

            catch (Exception e)
            {
                if (onError != null)
                    onError(e.GetType().Name + ": " + data);
            }
        });
    }

    /// <summary>
    /// onFail gets either the raw reply, when parsing fails, or the transport error text, so it
    /// must handle both kinds of string.
    /// </summary>
    public static void GetUser(string ID, Action<UserExtraEntity> onDone = null, Action<string> onFail = null)
    {
        Web.CallMethod("users.get", new Dictionary<string, string>()
        {
            ["user_id"] = ID
        },
        (data) =>
        {
            Debug.Log(data);
            try
            {
                UserExtraEntity user = JsonUtility.FromJson<UserExtraEntity>(data);
                if (onDone != null)
                    onDone(user);
            }
            catch (Exception e)
            {
                Debug.Log(e);
                if (onFail != null)
                    onFail(data);
            }
        },
        (error) =>
        {
            if (onFail != null)
                onFail(error);
        });
    }
    /// <summary>
    /// Has no error callback for transport failures, so on those, neither onDone nor onFail runs.
    /// Only a parse failure of the reply triggers onFail.
    /// </summary>
    public static void GetUsersTop(int count, int offset = 0, Action<UserExtraEntity[]> onDone = null, Action onFail = null)
    {
        Web.CallMethod("users.getTop", new Dictionary<string, string>()
        {
            ["count"] = count.ToString(),
            ["offset"] = offset.ToString()
        },
        (data) =>
        {
            Debug.Log(data);
            try
            {
                UserExtraEntity[] users = JsonHelper.ParseArray<UserExtraEntity>(data);
                if (onDone != null)
                    onDone(users);
            }
            catch (Exception e)
            {
                Debug.Log(e);
                if (onFail != null)
                    onFail();
            }
        });
    }

    /// <summary>
    /// JsonUtility only fills public fields of a [Serializable] class, so the names Balance and
    /// ItemOwnership must match the JSON keys in the purchase reply.
    /// </summary>
    [Serializable]
    public class PurchaseItemResult
    {
        public Money Balance;
        public StoreItemOwnership ItemOwnership;
    }

    /// <summary>
    /// A reply of "0" means the purchase was refused. Anything else is parsed as the result. Both
    /// callbacks are invoked without null checks, so callers must supply both.
    /// </summary>
    public static void PurchaseItem(string ItemID, int Duration, Action<PurchaseItemResult> onDone, Action onFail)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("store.purchaseItem", new Dictionary<string, string>()
        {
            ["ItemID"] = ItemID,
            ["Duration"] = Duration.ToString()
        },
        (data) =>
        {
            Debug.Log(data);

            if (data != "0")
            {
                PurchaseItemResult result = JsonUtility.FromJson<PurchaseItemResult>(data);
                onDone(result);
            }
            else
            {
                onFail();
            }
        });
    }

    /// <summary>
    /// WithData is sent as "1" or "0". A "0" reply is reported through onError as a fixed not-found
    /// message rather than as an exception.
    /// </summary>
    public static void GetMap(int mapID, bool withData, Action<Map> onDone, Action<string> onError)
    {
        Web.CallMethod("maps.get", new Dictionary<string, string>()
        {
            ["MapID"] = mapID.ToString(),
            ["WithData"] = withData ? "1" : "0"
        },
        (data) =>
        {
            try
            {
                if (data != "0")
                {
                    Map map = JsonUtility.FromJson<Map>(data);
                    if (onDone != null)
                        onDone(map);
                }
                else
                {
                    if (onError != null)
                        onError("Карта не найдена!");
                }
            }
            catch (Exception e)
            {
                // The exception text and the raw reply are joined by a blank line so that the log
                // shows both the failure and the payload that caused it.
                string fullerror = string.Format("{0}\n\n{1}", e, data);
                Debug.Log(fullerror);
                if (onError != null)
                    onError(fullerror);
            }
        },
        (error) =>
        {
            Debug.Log(error);
            if (onError != null)
                onError(error);
        });
    }

    /// <summary>
    /// Has no busy guard. The map data is sent together with its SHA-256 hash, and a thumbnail is
    /// attached only when one is given. The reply must be an integer, and any non-zero value counts
    /// as saved.
    /// </summary>
    public static void SaveMap(Map map, Texture2D thumbnail, Action<bool> onDone, Action<string> onError = null)
    {
        string dataHash = Secure.SHA256(map.Data);

        var args = new Dictionary<string, string>()
        {
            ["Hash"] = dataHash,
            ["MapID"] = map.ID.ToString(),
            ["Data"] = map.Data
        };

        if (thumbnail != null)
        {
            args.Add("ThumbnailData", ScreenCapture.EncodeTexture(thumbnail));
        }

        Web.CallMethod("maps.save", args,
        (data) =>
        {
            Debug.Log(data);
            try
            {
                int result = int.Parse(data);
                // The account's copy of the map, which "Мои карты" draws, takes the saved data.
                if (result != 0 && Global.Maps.Find(m => m.ID == map.ID) is Map saved)
                {
                    saved.Data = map.Data;
                    // MapSize counts UTF-8 bytes, not characters. For example, "ab" gives 2 while
                    // two Cyrillic letters give 4.
                    saved.MapSize = Encoding.UTF8.GetByteCount(map.Data);
                    if (thumbnail != null) saved.SetThumbnail(thumbnail);
                }
                // onDone is called without a null check, so callers must pass it.
                onDone(result != 0);
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                if (onError != null)
                    onError(e.ToString());
            }
        },
        (error) =>
        {
            Debug.Log(error);
            if (onError != null)
                onError(error);
        });
    }

    /// <summary>
    /// A reply of "0" means the map was not created, and then onDone is not called. Otherwise the
    /// reply is the new map's JSON.
    /// </summary>
    public static void CreateMap(string title, string color, Action onDone)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("maps.create", new Dictionary<string, string>()
        {
            ["Title"] = title,
            ["Color"] = color
        },
        (data) =>
        {
            Debug.Log(data);

            try
            {
                if (data != "0")
                {
                    Map map = JsonUtility.FromJson<Map>(data);
                    // Reverse, Add, Reverse places the new map first. For example, [A,B] becomes
                    // [B,A], then [B,A,N], then [N,A,B].
                    Global.Maps.Reverse();
                    Global.Maps.Add(map);
                    Global.Maps.Reverse();
                    onDone();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
        });
    }

    /// <summary>
    /// Only the reply "1" applies the new title and color to the local map and calls onDone. Other
    /// replies are just logged.
    /// </summary>
    public static void RenameMap(Map map, string title, string color, Action onDone)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("maps.rename", new Dictionary<string, string>()
        {
            ["MapID"] = map.ID.ToString(),
            ["Title"] = title,
            ["Color"] = color
        },
        (data) =>
        {
            Debug.Log(data);

            if (data == "1")
            {
                map.Title = title;
                map.Color = color;
                onDone();
            }
        });
    }

    /// <summary>
    /// Uses the same reply rules as SetUserBio. An integer 1 stores the description locally, and a
    /// non-numeric reply goes to onError with the exception type name.
    /// </summary>
    public static void SetMapDescription(Map map, string text, Action<bool> onResponse, Action<string> onError = null)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("maps.setDescription", new Dictionary<string, string>()
        {
            ["MapID"] = map.ID.ToString(),
            ["Text"] = text
        },
        (data) =>
        {
            try
            {
                bool result = (int.Parse(data) == 1);

                if (result)
                    map.Description = text;

                if (onResponse != null)
                    onResponse(result);
            }

            catch (Exception e)
            {
                if (onError != null)
                    onError(e.GetType().Name + ": " + data);
            }
        });
    }

    /// <summary>
    /// On reply "1" the map is dropped from the account's list in Global.Maps before onDone runs.
    /// Any other reply leaves the list unchanged.
    /// </summary>
    public static void DeleteMap(Map map, Action onDone)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("maps.delete", new Dictionary<string, string>()
        {
            ["MapID"] = map.ID.ToString()
        },
        (data) =>
        {
            Debug.Log(data);

            if (data == "1")
            {
                Global.Maps.Remove(map);
                onDone();
            }
        });
    }

    /// <summary>
    /// The local Published flag changes only after the server answers "1".
    /// </summary>
    public static void PublishMap(Map map, Action onDone)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("maps.publish", new Dictionary<string, string>()
        {
            ["MapID"] = map.ID.ToString()
        },
        (data) =>
        {
            Debug.Log(data);

            if (data == "1")
            {
                map.Published = true;
                onDone();
            }
        });
    }

    /// <summary>
    /// Mirrors PublishMap and clears the local Published flag only on reply "1".
    /// </summary>
    public static void UnpublishMap(Map map, Action onDone)
    {
        if (Web.IsBusy)
            return;

        Web.CallMethod("maps.unpublish", new Dictionary<string, string>()
        {
            ["MapID"] = map.ID.ToString()
        },
        (data) =>
        {
            Debug.Log(data);

            if (data == "1")
            {
                map.Published = false;
                onDone();
            }
        });
    }

    /// <summary>
    /// A "0" reply and an unparseable reply both give onDone an empty array, so callers get an
    /// array instead of null in those cases. A transport failure calls nothing.
    /// </summary>
    public static void GetMapsTop(int Filter, string FilterArg, int Number, int Offset, Action<Map[]> onDone)
    {
        Web.CallMethod("maps.getTop", new Dictionary<string, string>()
        {
            ["Filter"] = Filter.ToString(),
            ["FilterArg"] = FilterArg,
            ["Number"] = Number.ToString(),
            ["Offset"] = Offset.ToString()
        },
        (data) =>
        {
            Debug.Log(data);

            if (data != "0")
            {
                try
                {
                    Map[] maps = JsonHelper.ParseArray<Map>(data);
                    onDone(maps);
                }
                catch (Exception e)
                {
                    onDone(new Map[] { });
                    Debug.Log(e.ToString());
                }
            }
            else
            {
                onDone(new Map[] { });
            }
        });
    }
    
    /// <summary>
    /// Lets callers pass a numeric filter argument, which is sent as its decimal text, for example
    /// 42 becomes "42".
    /// </summary>
    public static void GetMapsTop(int Filter, int FilterArg, int Number, int Offset, Action<Map[]> onDone)
    {
        GetMapsTop(Filter, FilterArg.ToString(), Number, Offset, onDone);
    }

    /// <summary>
    /// On reply "1" the map ID is recorded in Global.VotedMaps and the local rating goes up by
    /// exactly 1, without fetching the server's count.
    /// </summary>
    public static void VoteMap(Map map)
    {
        Web.CallMethod("maps.vote", new Dictionary<string, string>()
        {
            ["MapID"] = map.ID.ToString()
        },
        (data) =>
        {
            Debug.Log(data);

            try
            {
                if (data == "1")
                {
                    Global.VotedMaps.Add(map.ID);
                    map.Rating += 1;
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
        });
    }

    /// <summary>
    /// The selection is sent as its integer value. The map takes the value the server returns, not
    /// the one requested.
    /// </summary>
    public static void SetMapSelection(Map map, MapSelection selection, Action<MapSelection> result = null)
    {
        Web.CallMethod("maps.setSelection", new Dictionary<string, string>()
        {
            ["MapID"] = map.ID.ToString(),
            ["Selection"] = ((int)selection).ToString()
        },
        (data) =>
        {
            Debug.Log(data);
            try
            {
                // Enum.Parse accepts either a member name or a numeric string. A reply such as "2"
                // becomes the enum value 2, while a non-numeric string that is not a member name
                // throws and is only logged.
                MapSelection mapSelection = (MapSelection)Enum.Parse(typeof(MapSelection), data);
                map.Selection = mapSelection;

                if (result != null)
                    result(mapSelection);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        });
    }

    /// <summary>
    /// Serializes a fresh HardwareData snapshot to JSON and sends it as Base64 of its UTF-8 bytes.
    /// The reply is only logged.
    /// </summary>
    public static void PushHardware()
    {
        string jsonString = JsonUtility.ToJson(new HardwareData());
        string base64string = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonString));

        Web.CallMethod("utils.pushHardware", new Dictionary<string, string>()
        {
            ["HardwareData"] = base64string
        },
        (data) =>
        {
            Debug.Log(data);
        });
    }

    /// <summary>
    /// Sends no arguments. A reply that fails to parse is only logged, and the result callback is
    /// skipped.
    /// </summary>
    public static void GetChangeLog(Action<ChangeLogVersion[]> result)
    {
        Web.CallMethod("utils.getChangeLog", new Dictionary<string, string>() {  }, (data) =>
        {
            try
            {
                ChangeLogVersion[] versions = JsonHelper.ParseArray<ChangeLogVersion>(data);
                result?.Invoke(versions);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        });
    }
}
