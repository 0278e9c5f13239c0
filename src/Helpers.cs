/*
 * Static utilities shared by the launcher and menu scenes. Update, called every frame, handles the
 * F12 fullscreen key, applies settings, updates extra user data and advances the server clock once
 * per second. The rest covers scene loading, the cursor, time scale, a level and experience curve,
 * and storing booleans and boolean arrays in PlayerPrefs.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Helpers
{
    public static int CurrentScene => SceneManager.GetActiveScene().buildIndex;

    public static float SecondTimer;

    private const int levelStep = 25;

    public static void Update()
    {
        if (Input.GetKeyDown(KeyCode.F12))
        {
            ToggleFullscreen();
        }
        Settings.Apply();
        UserExtraData.Update();

        // SecondTimer adds up frame time, which scales with Time.timeScale. Once it passes one
        // second it resets to zero, dropping the excess, and ServerTime goes up by one.
        SecondTimer += Time.deltaTime;
        if (SecondTimer > 1f)
        {
            SecondTimer = 0;
            Global.ServerConfig.ServerTime++;
        }
    }

    public static void LoadScene(int id)
    {
        SceneManager.LoadSceneAsync(id);
    }

    public static void ToggleFullscreen()
    {
        if (Screen.fullScreen) {
            // Leaving fullscreen switches to a fixed 950x600 window. Entering it uses the
            // monitor's current resolution.
            Screen.SetResolution(950, 600, false);
        } else {
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
        }
        UnityEngine.Debug.Log("ToggleFullscreen: "+Screen.width+", "+Screen.height);
    }
    
    /// <summary>
    /// true shows and unlocks the cursor, and false hides and locks it. Each property is written
    /// only when it differs from the wanted value.
    /// </summary>
    public static void SwitchCursor(bool state)
    {
		if (state) {
			if (!Cursor.visible) {
				Cursor.visible = true;
			}
			if (Cursor.lockState != CursorLockMode.None) {
				Cursor.lockState = CursorLockMode.None;
			}
		} else {
			if (Cursor.visible) {
				Cursor.visible = false;
			}
			if (Cursor.lockState != CursorLockMode.Locked) {
				Cursor.lockState = CursorLockMode.Locked;
			}
		}
    }

    /// <summary>
    /// The level is 1 + floor(log2(xp/25)^2) once the ratio exceeds 1. Example: 100 xp gives a
    /// ratio of 4, log2 of 2, so level 5. At 25 xp or less the level is 1.
    /// </summary>
    public static int GetLevel(int experience)
    {
        float level = (float) experience / levelStep;
        if (level > 1) {
            float l = Mathf.Log(level, 2);
            return (int)(l*l) + 1;
        } else {
            return 1;
        }
    }

    /// <summary>
    /// Gives the experience for a level as 25 * 2^sqrt(level-1), truncated. Example: level 5 gives
    /// 2^2 * 25 = 100, and GetLevel(100) is 5. Level 1 and below give 0.
    /// </summary>
    public static int GetExperience(int level)
    {
        if (level <= 1) {
            return 0;
        } else {
            return (int) (Mathf.Pow(2, Mathf.Sqrt(level-1)) * levelStep);
        }
    }

    public static void NormalTime()
    {
        Time.timeScale = 1f;
    }

    public static void StopTime()
    {
        Time.timeScale = 0f;
    }

    public static void CustomTime(float scale = 1f)
    {
        Time.timeScale = scale;
    }

    public static float Rand (float a, float b)
    {
        return UnityEngine.Random.Range(a,b);
    }

    /// <summary>
    /// Unity's int Range excludes b, while the float overload above includes it.
    /// </summary>
    public static int Rand (int a, int b)
    {
        return UnityEngine.Random.Range(a,b);
    }

    public static float GetFPS()
    {
        if (Time.deltaTime == 0) {
            return 0;
        }
        return 1.0f / Time.deltaTime;
    }

    public static string StripProto (string url)
    {
        foreach(string protocol in new string[] { "http:", "https:" })
        {
            url = url.Replace(protocol, "");
        }
        return url;
    }

    public static string StripTags (string nickname)
    {
        // The non-greedy pattern removes each bracketed tag separately, so "<b>Bob</b>" becomes
        // "Bob". A "<" with no closing ">" is left in place.
        return Regex.Replace(nickname, @"<.*?>", string.Empty);
    }

    public static void SetBool(string key, bool b)
    {
        int i = b ? 1 : 0;
        PlayerPrefs.SetInt(key, i);
    }

    /// <summary>
    /// Values are stored as int 1 or 0. Any nonzero stored int reads as true, and alt only matters
    /// when the key is missing.
    /// </summary>
    public static bool GetBool(string key, bool alt = false)
    {
        int i = alt ? 1 : 0;
        if (PlayerPrefs.GetInt(key, i) != 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each element gets its own key, System_{key}_{index}. GetBoolArray reads the same keys and
    /// returns alt for any index that was never written.
    /// </summary>
    public static void SetBoolArray(string key, bool[] b)
    {
        for (int i = 0; i < b.Length; i++)
        {
            SetBool(string.Format("System_{0}_{1}", key, i), b[i]);
        }
    }

    public static bool[] GetBoolArray(string key, int length, bool alt = false)
    {
        bool[] result = new bool[length];
        for (int i = 0; i < length; i++) {
            string k = string.Format("System_{0}_{1}", key, i);
            result[i] = GetBool(k, alt);
        }
        return result;
    }

    public static string ImplodeBoolArray(bool[] b)
    {
        string[] tmp = new string[b.Length];
        for (int i = 0; i < b.Length; i++)
        {
            tmp[i] = b[i] ? "1" : "0";
        }
        return string.Join("", tmp);
    }

    /// <summary>
    /// '1' reads as true and any other character as false. Positions past the end of the string get
    /// alt, and extra characters are ignored. Example: "10" with length 3 and alt true gives true,
    /// false, true.
    /// </summary>
    public static bool[] ExplodeBoolArray(string s, int length, bool alt = false)
    {
        bool[] tmp = new bool[length];
        char[] chars = s.ToCharArray();
        for (int i = 0; i < length; i++) { 
            if (i < chars.Length) {
                tmp[i] = chars[i] == '1';
            } else {
                tmp[i] = alt;
            }
        }
        return tmp;
    }
}
