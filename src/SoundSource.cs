/*
 * Applies the global SFX volume to every AudioSource on this object each frame.
 */
using UnityEngine;

public class SoundSource : MonoBehaviour
{
    private AudioSource[] AS = new AudioSource[0];

    void Awake()
    {
        AS = GetComponents<AudioSource>();
    }

    void Update()
    {
        if(AS.Length != 0)
        {
            foreach(AudioSource a in AS)
            {
                if(a != null)
                {
                    a.volume = Settings.SFXVolume;
                }
            }
        }
        else
        {
            // When none were found, the lookup is retried every frame until sources appear.
            AS = GetComponents<AudioSource>();
        }
    }
}
