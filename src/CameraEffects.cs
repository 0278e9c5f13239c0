/*
 * Switches the attached image effects each frame based on the quality level and the player's
 * effect toggles. At quality 4 or above, entries 0 to 3 of Settings.ImageEffects drive
 * antialiasing, bloom, sun shafts and vignette, as far as the array reaches. Below that level the
 * first three are forced off and vignette is left as it was. Blur is handled separately: at
 * quality 3 or above it is on only while the player's router is in the game menu or the player is
 * under water.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(Antialiasing))]
[RequireComponent(typeof(Bloom))]
[RequireComponent(typeof(SunShafts))]
[RequireComponent(typeof(Blur))]
[RequireComponent(typeof(VignetteAndChromaticAberration))]
public class CameraEffects : MonoBehaviour
{
    GameIO GameIO = null;

    MonoBehaviour
        Antialiasing,
        Bloom,
        SunShafts,
        Blur,
        Vignette;

    void Start()
    {
        Antialiasing = GetComponent<Antialiasing>(); // 0
        Bloom = GetComponent<Bloom>(); // 1
        SunShafts = GetComponent<SunShafts>(); // 2
        Blur = GetComponent<Blur>();
        Vignette = GetComponent<VignetteAndChromaticAberration>(); // 3

        // If no object is named Player, GameIO stays null and blur stays off.
        var player = GameObject.Find("Player");
        if (player != null)
            GameIO = player.GetComponent<GameIO>();
    }

    void Update()
    {
        if (QualitySettings.GetQualityLevel() >= 4)
        {
            if (Settings.ImageEffects.Length > 0)
            {
                if (Settings.ImageEffects.Length > 0)
                    Antialiasing.enabled = Settings.ImageEffects[0];
                if (Settings.ImageEffects.Length > 1)
                    Bloom.enabled = Settings.ImageEffects[1];
                if (Settings.ImageEffects.Length > 2)
                    SunShafts.enabled = Settings.ImageEffects[2];
                if (Settings.ImageEffects.Length > 3)
                    Vignette.enabled = Settings.ImageEffects[3];
            }
        }
        else
        {
            Antialiasing.enabled = false;
            Bloom.enabled = false;
            SunShafts.enabled = false;
        }

        if (GameIO != null)
        {
            if (QualitySettings.GetQualityLevel() >= 3)
                Blur.enabled = (GameIO.Router.State == GameState.GameMenu) || GameIO.isUnderWater;
            else
                Blur.enabled = false;
        }
        else
        {
            Blur.enabled = false;
        }
    }
}
