/*
 * Pins this object's rotation to one fixed yaw every frame.
 */
using UnityEngine;

public class MenuCarFix : MonoBehaviour
{
    void Update()
    {
        transform.rotation = Quaternion.Euler(0, -237.74f, 0);
    }
}
