/*
 * Copies the global music volume onto this object's AudioSource every frame, if one is present.
 */
using UnityEngine;

public class MusicSource : MonoBehaviour
{
    AudioSource AS;

    void Awake()
    {
        AS = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (AS != null)
        {
            AS.volume = Settings.MusicVolume;
        }
    }
}
