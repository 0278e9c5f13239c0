/*
 * Spawns lightning during rain: on each unpaused frame there is a 1-in-69 chance, and a bolt
 * appears only when the saved settings read WeatherId 1, Effect6 1 and Blend 0.
 */
using UnityEngine;

namespace SkyEngine
{
    public class LightningSpawner : MonoBehaviour
    {
        public GameObject Lightning;

        private void Start()
        {
            
        }

        private void Update()
        {
            if (Random.Range(1, 70) == 1 && Time.timeScale != 0)
            {
                if (PlayerPrefs.GetFloat("WeatherId", 0f) == 1f)
                {
                    if (PlayerPrefs.GetFloat("Effect6") == 1f)
                    {
                        if (PlayerPrefs.GetFloat("Blend", 0f) == 0f)
                        {
                            // Random x and z from 1 to 5999 at a fixed height of 200, with no
                            // rotation.
                            Instantiate(Lightning, new Vector3(Random.Range(1, 6000), 200, Random.Range(1, 6000)), Quaternion.identity);
                        }
                    }
                }
            }
        }
    }
}
