/*
 * Sorts the running player into desktop, mobile or WebGL groups. Every check returns false when
 * running in the editor.
 */
using UnityEngine;

public class Platform : MonoBehaviour
{
    public static bool isStandalone()
    {
        return isPlatform(0);
    }

    public static bool isMobile()
    {
        return isPlatform(1);
    }

    public static bool isWeb()
    {
        return isPlatform(2);
    }

    public static bool isEditor()
    {
        return Application.isEditor;
    }

    /// <summary>
    /// Group codes are 0 for desktop players, 1 for Android and iOS, 2 for WebGL and -1 for
    /// anything else. Example: on an Android device, isPlatform(1) is true and isPlatform(0) is
    /// false.
    /// </summary>
    public static bool isPlatform(int type)
    {
        int platform = -1;
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.LinuxPlayer:
                platform = 0;    
                break;
            case RuntimePlatform.Android:
            case RuntimePlatform.IPhonePlayer:
                platform = 1;    
                break;
            case RuntimePlatform.WebGLPlayer:
                platform = 2;    
                break;
            default:
                platform = -1;   
                break;
        }
        return (type == platform && !isEditor());
    }
}
