/*
 * Plays the attached audio at start and on each state change, unless it is already playing.
 */
using UnityEngine;

public class DuckObj : ObjectBehaviour
{
    public AudioSource AS;

    void Start()
    {
        AS = GetComponent<AudioSource>();
        OnStateChange();
    }

    public override void OnStateChange()
    {
        if (!AS.isPlaying)
        {
            AS.Play();
        }
    }

    public void Quack()
    {
        State = "";
    }
}
