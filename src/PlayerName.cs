/*
 * Turns a name tag toward the main camera, shows it only while P is held, and grows its text with
 * the square root of camera distance. For example, a distance of 4 gives a size of 0.2, and 100
 * gives 1.
 */
using UnityEngine;

public class PlayerName : MonoBehaviour
{
    TextMesh Text;
    Renderer Renderer;

	void Start()
	{
        Text = GetComponent<TextMesh>();
        Renderer = GetComponent<Renderer>();
    }

    void Update()
    {
        if(Camera.main != null && Text != null && Renderer != null)
        {
            Renderer.enabled = Input.GetKey(KeyCode.P);

            transform.LookAt(Camera.main.transform.position, Vector3.up);
            var dist = Vector3.Distance(Camera.main.transform.position, transform.position);

            Text.characterSize = 0.1f*Mathf.Sqrt(dist);
        }
    }
}
