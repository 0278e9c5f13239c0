/*
 * Draws the assigned mesh each frame at the world origin, unrotated, on layer zero.
 */
using UnityEngine;

public class DrawMeshTest : MonoBehaviour
{
    public Mesh mesh;
    public Material material;

    public void Update()
    {
        Graphics.DrawMesh(mesh, Vector3.zero, Quaternion.identity, material, 0);
    }
}
