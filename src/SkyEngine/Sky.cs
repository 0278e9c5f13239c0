/*
 * Runs the day and night cycle from the static Timer, a fraction of a day from 0 to 1. Update
 * advances Timer, and every 0.05 seconds UpdateEngine wraps it, rerolls the weather at each wrap,
 * sets the four phase flags and derives Blend. From Blend and the weather it then sets sky
 * rotations, material blends, sunlight, clouds, fog and ambient light. Other components read the
 * static flags and IDs, and LoadData and SaveData carry Timer and WeatherID through a KeySet.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GeoEngine;

namespace SkyEngine
{
    public class Sky : MonoBehaviour
    {
        /// <summary>
        /// Static and shared by every reader; the phase ranges do not overlap, so at most one flag
        /// is true.
        /// </summary>
        public static bool Day;
        public static bool Night;
        public static bool Morning;
        public static bool Evening;
        /// <summary>
        /// 0 starts night, 0.25 morning, 0.5 day and 0.75 evening.
        /// </summary>
        public static float Timer = 0.50f;
        public static int WeatherID = 0;
        public static int SeasonID = 0;

        /// <summary>
        /// 1 through the night, 0 through the day, moving linearly between them in the morning and
        /// evening.
        /// </summary>
        public float Blend;
        float EngineUpdateTimer = 0f;

        public Material SkyBlend;
        public Material Clouds;
        public Material Glow;
        public Material StarsBlend;
        public Material Cover;
        public GameObject Stars;
        public GameObject GiantCenter;
        public GameObject MoonCenter;
        public GameObject SunCenter;
        public GameObject Giant;
        public GameObject Moon;
        public GameObject Sun;
        public Material BlendedSky;
        public Texture Weather0;
        public Texture Weather1;

        public Color SunnyFog;
        public Color RainyFog;
        Color DayFog;
        public Color NightFog;
        public float SunnyFogDensity = 0.0015f;
        public float RainyFogDensity = 0.006f;
        float DayFogDensity;
        public float NightFogDensity = 0.002f;
        float Luminosity = 1f;

        public Color DayClouds;
        public Color NightClouds;
        public Color LightColor;
        public Color LightColorGlow;
        public Color LightColorGlowNight;
        public Color SunnyAmbient, RainyAnbient;
        public Color NightAmbient;

        public Light SunLight;

        public World World;

        void Start()
        {
            SunLight = Sun.GetComponent<Light>();
            Timer = 0.5f;
            WeatherID = 0;
        }
        
        void Update()
        {
            // At the normal rate a full cycle takes 3600 real seconds; holding K shortens it to
            // 60, and holding L runs it backwards at that speed.
            float TimeInterval = 3600f;
            if (Input.GetKey(KeyCode.K) == true) { TimeInterval = 60f; }
            if (Input.GetKey(KeyCode.L) == true) { TimeInterval = -60f; }

            Timer += Time.deltaTime * (1f / TimeInterval);

            EngineUpdateTimer += Time.deltaTime;
            if (EngineUpdateTimer > 0.05f)
            {
                UpdateEngine();
                EngineUpdateTimer = 0f;
            }

            if (World != null)
            {
                // Surface type 2 selects season 1; any other surface selects season 0.
                if (World.SurfaceType == 2)
                {
                    SeasonID = 1;
                }
                else
                {
                    SeasonID = 0;
                }
            }
        }

        void OnDayChange()
        {
            // A value from 0 to 0.8 rounds to 0 below 0.5, so about five days in eight are sunny
            // (0) and the rest rainy (1).
            if (Mathf.Round(Random.Range(0f, 0.8f)) == 0)
            {
                WeatherID = 0;
            }
            else
            {
                WeatherID = 1;
            }
        }

        void UpdateEngine()
        {
            // Time runs in both directions, so it wraps at both ends, and each wrap rerolls the
            // weather.
            if (Timer > 1f)
            {
                OnDayChange();
                Timer = 0f;
            }
            if (Timer < 0f)
            {
                OnDayChange();
                Timer = 1f;
            }
            Night = Timer >= 0 && Timer < 0.25f ? true : false;
            Morning = Timer >= 0.25f && Timer < 0.5f ? true : false;
            Day = Timer >= 0.5f && Timer < 0.75f ? true : false;
            Evening = Timer >= 0.75f && Timer < 1f ? true : false;
            if (Night == true) { Blend = 1f; }
            // Example: Timer 0.375 gives Blend 1 - 0.125 * 4 = 0.5.
            if (Morning == true) { Blend = 1f - (Timer - 0.25f) * 4f; }
            if (Day == true) { Blend = 0f; }
            if (Evening == true) { Blend = (Timer - 0.75f) * 4f; }

            // Clouds scroll three texture widths per cycle and shift vertically with Blend.
            Clouds.SetTextureOffset("_MainTex", new Vector2(Timer * 3f, Mathf.Lerp(0.1f, 0.5f, Blend)));
            // The sun and giant pivots turn once per cycle and the moon pivot twice; the giant and
            // moon bodies spin four and three times.
            GiantCenter.transform.localRotation = Quaternion.Euler(0, 360f * Timer + 180f, 0f);
            MoonCenter.transform.localRotation = Quaternion.Euler(-10, 360f * Timer * 2f + 80f, 0f);
            SunCenter.transform.localRotation = Quaternion.Euler(0, 360f * Timer - 45f + 180f, 0f);
            Giant.transform.localRotation = Quaternion.Euler(0, 360f * Timer * 4f, 0f);
            Moon.transform.localRotation = Quaternion.Euler(0, 360f * Timer * 3f, 0f);
            this.Stars.transform.localRotation = Quaternion.Euler(0, 360f * Timer, 0f);

            if (WeatherID == 0)
            {
                Luminosity = 1f;
                DayFog = SunnyFog;
                if (SkyBlend.mainTexture != Weather0) { SkyBlend.mainTexture = Weather0; }
            }
            if (WeatherID == 1)
            {
                // Rain halves the sunlight intensity and the shadow strength.
                Luminosity = 0.5f;
                DayFog = RainyFog;
                if (SkyBlend.mainTexture != Weather1) { SkyBlend.mainTexture = Weather1; }
            }

            // Daylight factor: Blend 0 gives 1, Blend 0.25 gives sqrt(0.5) ≈ 0.71, and Blend 0.5
            // or more gives 0.
            float Sky = (1f - Blend) * 2f - 1f;

            if (Sky < 0f) { Sky = 0f; }
            if (Sky > 1f) { Sky = 1f; }

            Sky = Mathf.Sqrt(Sky);
            // 0 only at full night, reaching 1 once Blend drops to 0.5 or below.
            float Stars = (1f - Blend) * 2f;

            if (Stars < 0f) { Stars = 0f; }
            if (Stars > 1f) { Stars = 1f; }

            // 1 at full day and full night, falling to 0 at Blend 0.5 in the middle of each
            // transition.
            float Glow = 1f - Mathf.Pow((1f - Blend) * Blend * 4f, 2);

            SkyBlend.SetFloat("_Blend", 1f - Stars);
            StarsBlend.SetFloat("_Blend", Stars);
            // this. is needed here because the locals Glow and Stars hide the fields with the same
            // names.
            this.Glow.SetFloat("_Blend", Glow);
            this.Glow.color = Color.Lerp(LightColorGlow, LightColorGlowNight, Glow);
            SunLight.intensity = Mathf.Lerp(0, 1, Sky) * Luminosity;
            SunLight.color = Color.Lerp(LightColorGlow, LightColor, Sky);
            SunLight.shadowStrength = Luminosity;
            Cover.SetColor("_Color", Color.Lerp(NightClouds, DayClouds, Sky));
            Clouds.SetColor("_Color", Color.Lerp(NightClouds, DayClouds, Sky));
            RenderSettings.flareStrength = Sky;
            RenderSettings.fogColor = Color.Lerp(NightFog, DayFog, Sky);
            RenderSettings.ambientLight = Color.Lerp(NightAmbient, WeatherID == 0 ? SunnyAmbient : RainyAnbient, Sky);
        }

        public void LoadData(KeySet KS)
        {
            // Overwrites the static values, passing the current ones as the second argument.
            Timer = KS.GetFloat("SkyTime", Timer);
            WeatherID = KS.GetInt("SkyWeatherID", WeatherID);
        }

        public void SaveData(KeySet KS)
        {
            KS.Set("SkyTime", Timer.ToString());
            KS.Set("SkyWeatherID", WeatherID.ToString());
        }
    }
}
