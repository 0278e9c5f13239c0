/*
 * Debug view: a button captures Camera.main, and the result is drawn at native size in the
 * top-left corner.
 */
using UnityEngine;

public class ScreenViewerTest : MonoBehaviour
{
    public Texture2D Screenshot;

    void Start()
    {

    }
    void Update()
    {

    }

    void OnGUI()
    {
        if (Screenshot != null)
        {
            GUI.DrawTexture(new Rect(0, 0, Screenshot.width, Screenshot.height), Screenshot);
        }

        if (GUI.Button(new Rect(10, 10, 130, 30), "Make Screenshot"))
        {
            ScreenCapture sc = new ScreenCapture();
            if (Camera.main != null)
            {
                // The capture is square, one third of the screen height per side, and the log
                // reports the length of its Base64 text.
                Screenshot = sc.MakeScreenshot(Camera.main, Screen.height / 3, Screen.height / 3);
                Debug.Log("Screenshot data: " + ScreenCapture.EncodeTexture(Screenshot).Length.ToString() + " symbols");
            }
        }
    }
}
