/*
 * Sways the object towards the camera on a two-second cycle. Pos runs up from 0 to 1 and back
 * down, which moves the local z by ±0.005 around its start and tilts the roll by ±1 degree.
 */
using UnityEngine;

public class GrassController : MonoBehaviour
{
    float Timer = 0;
    Vector3 DefPos; 
    float Pos;
    void Start()
    {
        DefPos = transform.localPosition;
    }
    void Update()
    {
        if (Camera.main != null)
        {
            Timer = Timer + Time.deltaTime;
            if (Timer > 2)
                Timer = 0;

            // When Timer is exactly 1, neither branch runs and Pos keeps its previous value.
            if (Timer < 1)
                Pos = Timer;

            if (Timer > 1)
                Pos = 2 - Timer;

            transform.LookAt(Camera.main.transform.position);
            transform.localPosition = new Vector3(DefPos.x, DefPos.y, Mathf.Lerp(DefPos.z - 0.005f, DefPos.z + 0.005f, Pos));
            // The roll range is centred on DefPos.z, the starting local z position, not on an
            // angle.
            transform.localRotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, Mathf.Lerp(DefPos.z - 1, DefPos.z + 1, Pos));
        }
    }
}
