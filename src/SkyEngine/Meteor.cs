/*
 * Moves down along its own Y axis at 2 units per second and removes itself after 10 seconds.
 */
using UnityEngine;

namespace SkyEngine
{
    public class Meteor : MonoBehaviour
    {
        float Timer;
         
        void Update()
        {
            Timer += Time.deltaTime;
            if (Timer > 10f)
            {
                Destroy(gameObject);
            }

            transform.Translate(-Vector3.up * Time.deltaTime * 2f);
        }
    }
}
