/*
 * Moves this object to the object named Player after each frame's movement and checks for daytime
 * rain, branching on Sky.SeasonID.
 */
using UnityEngine;

namespace SkyEngine
{
    public class SkyEnvironment : MonoBehaviour
    {
        public GameObject Player;
        public GameObject RainPrefab;
        public GameObject SnowPrefab;
        
        void Start()
        {
            Player = GameObject.Find("Player");
        }

        void LateUpdate()
        {
            if (Player != null)
            {
                // Only the position follows the player; this object's rotation is left alone.
                transform.position = Player.transform.position;

                if (Sky.Night == false && Sky.WeatherID == 1)
                {
                    switch(Sky.SeasonID)
                    {
                        case 0: { break; }
 
                    }
                }
            }
        }
    }
}
