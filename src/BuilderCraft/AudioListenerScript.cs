/*
 * After each frame's updates, moves this object onto the main camera, if one exists.
 */
using UnityEngine;

namespace BuilderCraft {
    public class AudioListenerScript : MonoBehaviour
    {
        private void LateUpdate()
        {
            if(Camera.main != null) { transform.position = Camera.main.transform.position; }
        }
    }
}
