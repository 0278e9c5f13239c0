using UnityEngine;

public class FreeCamera : MonoBehaviour
{
	public float mouseSensitivity = 3.0f;
	public float speed = 2.0f;

	public float minimumX = -360, maximumX = 360;
	public float minimumY = -90, maximumY = 90;

	private Vector3 transfer;
	private float rotationX, rotationY;

	private Quaternion originalRotation;
	private bool locked;

	void Awake()
	{
		GetComponent<Camera>().orthographic = false;
	}

	void Start ()
	{
		originalRotation = transform.rotation;
	}
	
	void Update ()
	{
		if (!locked || Input.GetKey (KeyCode.Space)) 
		{
			rotationX += Input.GetAxis("Mouse X") * mouseSensitivity;
			rotationY += Input.GetAxis("Mouse Y") * mouseSensitivity;
			
			rotationX = ClampAngle (rotationX, minimumX, maximumX);
			rotationY = ClampAngle (rotationY, minimumY, maximumY);
			
			Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
			Quaternion yQuaternion = Quaternion.AngleAxis (rotationY, Vector3.left);
			
			transform.rotation = originalRotation * xQuaternion * yQuaternion;
    	}

		transfer = transform.forward * Input.GetAxis("Vertical");
		transfer += transform.right * Input.GetAxis("Horizontal");
		transfer += transform.up * (Input.GetKey(KeyCode.E) ? 1 : 0);
		transfer += transform.up * (Input.GetKey(KeyCode.Q) ? -1 : 0);

		transform.position += transfer * speed * Time.deltaTime;

		if (Input.GetKey(KeyCode.LeftShift))
			speed = 20;
		else if (Input.GetKey(KeyCode.LeftControl))
			speed = 2;
		else
			speed = 5;

		if (Input.GetKeyUp(KeyCode.O) && GameObject.Find("Player") != null)
			transform.position = GameObject.Find("Player").transform.position;

		if(Input.GetKeyUp(KeyCode.I))
			locked = !locked;
	}

	/// <summary>
	/// Wraps only once before clamping: 370 becomes 10, while 800 becomes 440 and is then clamped
	/// to max.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max) 
	{ 
		if (angle < -360F) 
			angle += 360F; 
		if (angle > 360F) 
			angle -= 360F; 

		return Mathf.Clamp (angle, min, max);
	}
}
