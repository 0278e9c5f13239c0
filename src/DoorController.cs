/*
 * Plays a door's open or close clip to match the inherited State, treating an empty State as
 * closed and any other value as open. Apply runs at start, on each state change and every frame,
 * and it is forced when the component is enabled.
 */
using UnityEngine;

public class DoorController : ObjectBehaviour
{
    public AnimationClip OpenAnim;
    public AnimationClip CloseAnim;

    public GameObject DoorCenter;

    void Start()
    {
        Apply();
    }

    public override void OnStateChange()
    {
        Apply();
    }

    /// <summary>
    /// A state change that came while a clip was playing is applied once the clip has ended.
    /// </summary>
    void Update()
    {
        Apply();
    }

    void OnEnable()
    {
        // Forcing restarts the clip and resets the colliders even when the stored clip already
        // matches the state.
        Apply(true);
    }

    public void Apply(bool force = false)
    {
        if (string.IsNullOrEmpty(State))
        {
            Close(force);
        }
        else
        {
            Open(force);
        }
    }

    /// <summary>
    /// Flips the given object's State, not this door's, between empty and "1".
    /// </summary>
    public void ToggleState(ObjectBehaviour OB)
    {
        OB.State = string.IsNullOrEmpty(OB.State) ? "1" : "";
    }

    void Open(bool force)
    {
        Animation doorAnimation = DoorCenter.GetComponent<Animation>();
        // Unforced, the clip starts only when nothing is playing and it is not already the open
        // clip, so per-frame calls don't restart it. While open, this object is a trigger and
        // DoorCenter is solid; Close reverses this.
        if((!doorAnimation.isPlaying && doorAnimation.clip != OpenAnim) || force)
        {
            doorAnimation.clip = OpenAnim;
            doorAnimation.Play();

            GetComponent<Collider>().isTrigger = true;
            DoorCenter.GetComponent<Collider>().isTrigger = false;
        }
    }

    void Close(bool force)
    {
        Animation doorAnimation = DoorCenter.GetComponent<Animation>();
        if ((!doorAnimation.isPlaying && doorAnimation.clip != CloseAnim) || force)
        {
            doorAnimation.clip = CloseAnim;
            doorAnimation.Play();

            GetComponent<Collider>().isTrigger = false;
            DoorCenter.GetComponent<Collider>().isTrigger = true;
        }
    }
}
