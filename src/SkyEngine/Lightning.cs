/*
 * Plays out a lightning flash: on Start it turns only around the vertical axis to face the object
 * named Player, in Update it switches its body renderer and light on and off by elapsed time, and
 * it destroys itself once its audio clip's length has passed.
 */
using UnityEngine;

namespace SkyEngine
{
    public class Lightning : MonoBehaviour
    {
         float Timer;
         public GameObject Body;

        void Start()
        {
            GameObject Player = GameObject.Find("Player");
            transform.LookAt(Player.transform);
            // Keeping only the yaw keeps the bolt upright whatever the player's height.
            transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
        }

        void Update()
        {
            Timer += Time.deltaTime;

            // Off from 0.05 to 0.1 s, on from 0.1 to 0.2 s, then off, giving a short flicker.
            if (Timer > 0.05f && Timer < 0.1f)
            {
                Body.GetComponent<Renderer>().enabled = false;
                GetComponent<Light>().enabled = false;
            }
            if (Timer > 0.1f && Timer < 0.2f)
            {
                Body.GetComponent<Renderer>().enabled = true;
                GetComponent<Light>().enabled = true;
            }
            if (Timer > 0.2f)
            {
                Body.GetComponent<Renderer>().enabled = false;
                GetComponent<Light>().enabled = false;
            }

            // The object lives as long as its sound clip, so the thunder is not cut off.
            if (Timer > GetComponent<AudioSource>().clip.length)
            {
                Destroy(gameObject);
            }
        }
    }
}
