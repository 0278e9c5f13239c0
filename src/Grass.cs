/*
 * Keeps the object at zero rotation, resetting it whenever its yaw differs from zero.
 */
using UnityEngine;

public class Grass : MonoBehaviour
{
    void Start()
    {
        transform.rotation = Quaternion.Euler(0, 0, 0);
    }
    void Update()
    {
        if (transform.eulerAngles.y != 0)
        {
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }
    }
}
