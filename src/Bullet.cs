/*
 * Moves the object along its own forward axis at Speed units per second.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float Speed = 10;
    void Start()
    {

    }
    void Update()
    {
        transform.Translate(Vector3.forward * Speed * Time.deltaTime);
    }
}
