/*
 * Each frame it tests whether the saved settings read WeatherId 1, a Timer strictly between 277
 * and 1002, and Effect6 equal to 1.
 */
using UnityEngine;

namespace SkyEngine
{
    public class RainController : MonoBehaviour
    {
        void Start()
        {
            
        }

        void Update()
        {
            if (PlayerPrefs.GetFloat("WeatherId", 0f) == 1f)
            {
                if (PlayerPrefs.GetFloat("Timer") > 277f)
                {
                    if (PlayerPrefs.GetFloat("Timer") < 1002f)
                    {
                        if (PlayerPrefs.GetFloat("Effect6") == 1f)
                        {

                        }
                    }
                }
            }
        }
    }
}
