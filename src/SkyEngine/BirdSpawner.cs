/*
 * Spawns the Bird prefab at random moments around this object. On each unpaused frame there is a
 * 1-in-399 chance to spawn; a zone from 1 to 4 then picks one edge of a 200 by 200 square centred
 * on the spawner, and the bird appears 30 to 49 units above it with no rotation.
 */
using UnityEngine;

namespace SkyEngine
{
    public class BirdSpawner : MonoBehaviour
    {
        public GameObject Bird;

        private void Start()
        {

        }

        private void Update()
        {
            Vector3 Pos = transform.position;

            // Random.Range with int arguments excludes the maximum, so this is 1 in 399; a time
            // scale of 0 (paused) stops spawning.
            if (Random.Range(1, 400) == 1 && Time.timeScale != 0)
            {
                // The int overload returns 1 to 4, which is stored as a float.
                float Zone = Random.Range(1, 5);

                if (Zone == 1)
                {
                    // Zones 1 and 2 are the +x and -x edges, with z offset from -99 to +99; zones
                    // 3 and 4 are the +z and -z edges.
                    Vector3 P = new Vector3(Pos.x + 100, Pos.y + Random.Range(30, 50), Pos.z - 100 + Random.Range(1, 200));
                    Instantiate(Bird, P, Quaternion.Euler(0, 0, 0));
                }
                if (Zone == 2)
                {
                    Vector3 P = new Vector3(Pos.x - 100, Pos.y + Random.Range(30, 50), Pos.z - 100 + Random.Range(1, 200));
                    Instantiate(Bird, P, Quaternion.Euler(0, 0, 0));
                }
                if (Zone == 3)
                {
                    Vector3 P = new Vector3(Pos.x - 100 + Random.Range(1, 200), Pos.y + Random.Range(30, 50), Pos.z + 100);
                    Instantiate(Bird, P, Quaternion.Euler(0, 0, 0));
                }
                if (Zone == 4)
                {
                    Vector3 P = new Vector3(Pos.x - 100 + Random.Range(1, 200), Pos.y + Random.Range(30, 50), Pos.z - 100);
                    Instantiate(Bird, P, Quaternion.Euler(0, 0, 0));
                }
            }
        }
    }
}
