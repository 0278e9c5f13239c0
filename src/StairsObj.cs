/*
 * Snaps stairs to the centre height of their block, and tracks in the static Enters flag whether
 * the object named "Player" is inside a stair's trigger. Enters is set on trigger enter and stay,
 * and cleared on exit or when any stair is destroyed.
 */
using UnityEngine;

public class StairsObj : MonoBehaviour
{
    /// <summary>
    /// Shared by all stairs, so leaving or destroying one clears it even if the player is still in
    /// another; the next OnTriggerStay sets it again.
    /// </summary>
    public static bool Enters;
    void Update()
    {
        // For example, y 3.9 becomes 3.5, and y -0.2 becomes -0.5.
        float NewY = Mathf.Floor(transform.position.y) + 0.5f;
        if (transform.position.y != NewY)
            transform.position = new Vector3(transform.position.x, NewY, transform.position.z);
    }
    private void OnDestroy()
    {
        Enters = false;
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "Player")
            Enters = true;
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.name == "Player")
            Enters = true;
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.name == "Player")
            Enters = false;
    }
}
