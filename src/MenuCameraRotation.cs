/*
 * Spins the object about its own up axis at Speed degrees per second.
 */
using UnityEngine;

public class MenuCameraRotation : MonoBehaviour
{
    public float Speed = 1f;
    void Start()
    {

    }

    void Update()
    {
        transform.Rotate(Vector3.up * Time.deltaTime * Speed);
    }
}
