/*
 * Bobs the object between its start position and half a unit above it, and spins it at 180 degrees
 * per second about its up axis.
 */
using UnityEngine;

public class SpawnObj : MonoBehaviour
{
    // Внутренние параметры
    private Vector3 BasePos = Vector3.zero; // Исходное начальное положение

    void Start()
    {
        BasePos = this.transform.position;
    }
   
    void Update()
    {
        // The progress runs from 0 to 1 and back, with a period of 2π/3 ≈ 2.09 seconds.
        var progress = (Mathf.Sin(Time.timeSinceLevelLoad * 3.0f) + 1.0f) / 2.0f;
        transform.position = Vector3.Lerp(BasePos, BasePos + Vector3.up / 2f, progress);

        // Rotation
        transform.Rotate(Vector3.up * Time.deltaTime * 180.0f);
    }
}
