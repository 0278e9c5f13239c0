// Stand-in for the Unity standard-asset and package scripts the game uses: UnityEngine.UI, EventSystems,
// TextMesh Pro, the image effects, the car controller, and the scripts CharacterMotor, MouseLook and MouseOrbit.
// Plain: they hold the values the game sets and render nothing.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { }
    public class Text : Graphic { public string text { get; set; } = ""; }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace TMPro
{
    public class TextMeshPro : Component
    {
        public string text { get; set; } = "";
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour { }
    public class Antialiasing : PostEffectsBase { }
    public class Bloom : PostEffectsBase { }
    public class SunShafts : PostEffectsBase { }
    public class Blur : PostEffectsBase { }
    public class VignetteAndChromaticAberration : PostEffectsBase { }
}

namespace UnityStandardAssets.Vehicles.Car
{
    /// <summary>Drives the car from the axes while canControl is set.</summary>
    public class CarUserControl : MonoBehaviour
    {
        public bool canControl;
        private void FixedUpdate()
        {
            if (!canControl) return;
            var forward = Input.GetAxis("Vertical");
            var turn = Input.GetAxis("Horizontal");
            transform.Rotate(0, turn * 90 * Time.deltaTime, 0);
            transform.position += transform.forward * forward * 10 * Time.deltaTime;
        }
        private void Update() => FixedUpdate();
    }
}

/// <summary>The first-person motor script with its input script: moves its CharacterController from the
/// axes (Horizontal, Vertical, turned by the transform's rotation; Space jumps) with gravity.</summary>
[RequireComponent(typeof(CharacterController))]
public class CharacterMotor : MonoBehaviour
{
    public class CharacterMotorMovement
    {
        public float maxForwardSpeed = 10, maxSidewaysSpeed = 10, maxBackwardsSpeed = 10;
        public float gravity = 10, maxFallSpeed = 20;
        public Vector3 velocity;
    }
    public bool canControl = true;
    public CharacterMotorMovement movement = new CharacterMotorMovement();
    public Vector3 inputMoveDirection;
    public bool inputJump;
    public bool grounded;

    private void Update()
    {
        var controller = GetComponent<CharacterController>();
        if (!canControl || controller == null) return;
        inputMoveDirection = transform.rotation * new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        inputJump = Input.GetKey(KeyCode.Space);
        var dir = inputMoveDirection;
        var v = movement.velocity;
        v.x = dir.x * movement.maxForwardSpeed;
        v.z = dir.z * movement.maxForwardSpeed;
        v.y = Mathf.Max(v.y - movement.gravity * Time.deltaTime, -movement.maxFallSpeed);
        if (inputJump && grounded) v.y = 5;
        controller.Move(v * Time.deltaTime);
        grounded = controller.isGrounded;
        if (grounded && v.y < 0) v.y = 0;
        movement.velocity = v;
    }
}

/// <summary>The mouse look script: turns its transform by "Mouse X" (yaw) or "Mouse Y" (pitch, clamped) while
/// Enabled says so, at sensitivity × Sensitivity degrees per axis unit; the scene points both at the game's settings.</summary>
public class MouseLook : MonoBehaviour
{
    public enum RotationAxes { MouseX = 1, MouseY = 2 }
    public RotationAxes axes = RotationAxes.MouseX;
    public float sensitivity = 15, minimumY = -60, maximumY = 60;
    public System.Func<bool> Enabled = () => true;
    public System.Func<float> Sensitivity = () => 1;
    private void Update()
    {
        var turn = Input.GetAxis(axes == RotationAxes.MouseX ? "Mouse X" : "Mouse Y") * sensitivity * Sensitivity();
        if (!Enabled() || turn == 0) return;
        if (axes == RotationAxes.MouseX) transform.Rotate(0, turn, 0);
        else
        {
            var pitchDown = Mathf.Repeat(transform.localRotation.eulerAngles.x + 180, 360) - 180;
            transform.localRotation = Quaternion.Euler(Mathf.Clamp(pitchDown - turn, -maximumY, -minimumY), 0, 0);
        }
    }
}

/// <summary>The orbit camera script: keeps its transform looking at the target from a distance.</summary>
public class MouseOrbit : MonoBehaviour
{
    public Transform Target;
    public float distance = 10;
    private void LateUpdate()
    {
        if (Target == null) return;
        transform.position = Target.position - transform.forward * distance;
        transform.LookAt(Target);
    }
}
