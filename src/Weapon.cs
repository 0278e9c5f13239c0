/*
 * Fires a copy of the Bullet prefab from Emitter's position, with the weapon's rotation, each time
 * the left mouse button is released.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public GameObject Emitter;
    public GameObject Bullet;
    void Start()
    {

    }

    void Update()
    {
        // GetKeyUp is true only in the frame the button is released, so holding the button fires
        // nothing.
        if (Emitter != null)
            if (Input.GetKeyUp(KeyCode.Mouse0))
                Instantiate(Bullet, Emitter.transform.position, this.transform.rotation);
    }
}
