/*
 * Cross-fades a character's Animation component between idle, walk, run and jump clips according
 * to its public CharacterState.
 */
using UnityEngine;

public class ThirdPersonController : MonoBehaviour {

public AnimationClip idleAnimation;
public AnimationClip walkAnimation;
public AnimationClip runAnimation;
public AnimationClip jumpPoseAnimation;

public float walkMaxAnimationSpeed = 0.75f;
public float trotMaxAnimationSpeed = 1.0f;
public float runMaxAnimationSpeed = 1.0f;
public float jumpAnimationSpeed = 1.0f;
public float landAnimationSpeed = 1.0f;

private Animation _animation;

public CharacterState CharacterState { get; set; }

void Awake ()
{
    _animation = GetComponent<Animation>();

    // A missing Animation component or any missing clip leaves _animation null, and Update then
    // returns at once, so no animation is played.
    if(!_animation)
        Debug.Log("The character you would like to control doesn't have animations. Moving her might look weird.");

    if(!idleAnimation)
    {
        _animation = null;
        Debug.Log("No idle animation found. Turning off animations.");
    }
    if(!walkAnimation) {
        _animation = null;
        Debug.Log("No walk animation found. Turning off animations.");
    }
    if(!runAnimation) {
        _animation = null;
        Debug.Log("No run animation found. Turning off animations.");
    }
    if(!jumpPoseAnimation) {
        _animation = null;
        Debug.Log("No jump animation found and the character has canJump enabled. Turning off animations.");
    }
}

void Update () {

    if (!_animation)
    {
        return;
    }

    // Each check pairs one state with its clip and cross-fades to that clip by name.
    if (CharacterState == CharacterState.Idle && _animation.name != idleAnimation.name)
    {
        _animation.CrossFade(idleAnimation.name);
    }

    if (CharacterState == CharacterState.Walking && _animation.name != walkAnimation.name)
    {
        _animation.CrossFade(walkAnimation.name);
    }

    if (CharacterState == CharacterState.Running && _animation.name != runAnimation.name)
    {
        _animation.CrossFade(runAnimation.name);
    }

    if (CharacterState == CharacterState.Jumping && _animation.name != jumpPoseAnimation.name)
    {
        _animation.CrossFade(jumpPoseAnimation.name);
    }
}
}
