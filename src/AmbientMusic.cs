/*
 * Plays the assigned clips in order and wraps back to the first. About once a minute it checks
 * whether the source has gone quiet before starting the next clip, and every frame it sets the
 * volume to half the music setting.
 */
using UnityEngine;
using Forge;

public class AmbientMusic : MonoBehaviour
{
    public AudioClip[] Music = new AudioClip[] { };

    AudioSource Source = null;
    int CurrentTrack = 0;
    float Timer = 0;

    void Start()
    {
        Source = GetComponent<AudioSource>();
    }

    void Update()
    {
        Source.volume = Settings.MusicVolume * 0.5f;
        if (Music.Length == 0)
            return;

        // While time is paused the timer does not advance, so the minute check waits as well.
        if (Time.timeScale == 0.0f)
            return;

        if (Timer > 60)
        {
            if (!Source.isPlaying)
            {
                if (CurrentTrack >= Music.Length)
                    CurrentTrack = 0;

                Source.clip = Music[CurrentTrack];
                Source.Play();

                CurrentTrack++;
            }

            Timer = 0;
        }

        Timer += Time.deltaTime;
    }
}
