/*
 * Gives every vertex of the object's mesh a red colour with a random alpha.
 */
using UnityEngine;

public class TestVertexColors : MonoBehaviour
{
    void Start()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Vector3[] Vertices = mesh.vertices;
        Color[] colors = new Color[Vertices.Length];
        for (int i = 0; i < Vertices.Length; i++)
        {
            // t picks the alpha between 255 and 0, while the colour stays fully red.
            colors[i] = Color32.Lerp(new Color32(255, 0, 0, 255), new Color32(255, 0, 0, 0), Random.Range(0.0f, 1.0f));
        }
        mesh.colors = colors;
    }
}
