/*
 * Shows railing wings towards neighbouring railings or chunk blocks. At Start, and every half
 * second after, Gen hides all wings and casts a ray from the centre in eight horizontal
 * directions. It shows wing i when the first hit, within reach, is tagged RailingObj, Railing2Obj
 * or Chunk. Update also keeps the yaw at zero, so the directions stay fixed in world space.
 */
using UnityEngine;

public class RailingController : MonoBehaviour
{
    public GameObject[] Wings;
    /// <summary>
    /// The first four are straight directions and the last four diagonals. Wings[i] pairs with
    /// RayDirections[i], so Wings needs no more than eight entries.
    /// </summary>
    Vector3[] RayDirections = new Vector3[]
    {
        new Vector3(0, 0, 1),
        new Vector3(1, 0, 0),
        new Vector3(0, 0, -1),
        new Vector3(-1, 0, 0),
        new Vector3(1, 0, 1),
        new Vector3(1, 0, -1),
        new Vector3(-1, 0, -1),
        new Vector3(-1, 0, 1)
    };
    float UpdateTimer = 0;
    void Start()
    {
        Gen();
    }


    void Update()
    {
        if (transform.eulerAngles.y != 0)
        {
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        UpdateTimer = UpdateTimer + Time.deltaTime;
        if(UpdateTimer > 0.5f)
        {
            UpdateTimer = 0;
            Gen();
        }
    }

    public void Gen()
    {
        int straightWings = 0;
        for(int i = 0; i < Wings.Length; i++)
        {
            Wings[i].SetActive(false);
        }

        for(int i = 0; i < Wings.Length; i++)
        {
            // Diagonals are tested only while fewer than two straight wings are shown. If the
            // north and east rays both hit, every diagonal stays hidden.
            if (i <= 3 || straightWings < 2)
            {
                float maxdist = 1.1f;
                // Ray normalises its direction, so a diagonal ray needs 1.8 to reach past the
                // neighbour's centre at √2 ≈ 1.41.
                if (i > 3)
                    maxdist = 1.8f;
                RaycastHit hit;
                if (Physics.Raycast(new Ray(transform.position, RayDirections[i]), out hit, maxdist))
                {
                    if (hit.collider.tag == "RailingObj" || hit.collider.tag == "Railing2Obj" || hit.collider.tag == "Chunk")
                    {
                        if (i <= 3)
                            straightWings = straightWings + 1;
                        Wings[i].SetActive(true);
                        continue;
                    }
                }
                Wings[i].SetActive(false);
            }
        }
    }
}
