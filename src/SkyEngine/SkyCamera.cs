/*
 * Copies the main camera's rotation and field of view after each frame's movement, while keeping
 * this camera's own position.
 */
using UnityEngine;

namespace SkyEngine
{
    public class SkyCamera : MonoBehaviour
    {
        void LateUpdate()
        {
            if (Camera.main != null)
            {
                transform.rotation = Camera.main.transform.rotation;
                GetComponent<Camera>().fieldOfView = Camera.main.GetComponent<Camera>().fieldOfView;
            }
        }
    }
}
