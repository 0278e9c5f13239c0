/*
 * Drops meteors from this object's position while Sky.Night is set: every 2 seconds of night it
 * rolls, and Spawn creates a meteor only on a roll of 1.
 */
using UnityEngine;

namespace SkyEngine
{
    public class MeteorSpawner : MonoBehaviour
    {
        public float Timer;
        public GameObject Meteor;

        void Start()
        {
           
        }

        void Update()
        {
            // Timer advances only at night and keeps its value during the day.
            if (Sky.Night == true)
            {
                Timer += Time.deltaTime;
                if (Timer > 2f)
                {
                    Timer = 0f;
                    // Rounding a value from 0 to 0.6 gives 1 only above 0.5, about one roll in
                    // six.
                    Spawn(Mathf.RoundToInt(Random.Range(0f, 0.6f)));
                }
            }
        }

        void Spawn(int roll)
        {
            if (roll == 1)
            {
                // Only x is jittered, by up to 0.6 units.
                Vector3 pos = new Vector3(transform.position.x + Random.Range(-0.6f, 0.6f), transform.position.y, transform.position.z);
                Instantiate(Meteor, pos, transform.rotation);
            }
        }
    }
}
