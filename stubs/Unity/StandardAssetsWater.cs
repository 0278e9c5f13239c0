// Stand-in for Unity's standard-asset Water script (UnityStandardAssets.Water): it keeps the settings
// the game gives it and renders no reflection or refraction.
using UnityEngine;

namespace UnityStandardAssets.Water
{
    public class Water : MonoBehaviour
    {
        public enum WaterMode
        {
            Simple = 0,
            Refractive = 2,
        }

        public WaterMode waterMode = WaterMode.Refractive;
        public int textureSize = 256;
        public float clipPlaneOffset = 0.07f;
        public int reflectLayers = -1;
        public int refractLayers = -1;
        /// <summary>The sky material the water reflects.</summary>
        public Material Sky;
    }
}
