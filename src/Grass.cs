using UnityEngine;

/// <summary>
/// Locks the object's rotation to identity whenever its yaw drifts from zero.
/// </summary>
public class Grass : MonoBehaviour
{
    void Start()
    {
        var r = Quaternion.Euler(0, 0, 0);
        transform.rotation = r;
    }
    void Update()
    {
        if (transform.eulerAngles.y != 0)
        {
            var r = Quaternion.Euler(0, 0, 0);
            transform.rotation = r;
        }
    }
}
