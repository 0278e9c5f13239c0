/*
 * Looks up a GameIO on the object named "Player" when it starts, leaving GameIO null if no such
 * object exists. It then adds frame time to Timer every frame.
 */
using UnityEngine;

public class IgnoreWater : MonoBehaviour
{
    public Collider[] Colliders = new Collider[0];

    private GameIO GameIO;
    private float Timer;

    void Start()
    {
        var player = GameObject.Find("Player");
        if (player != null)
        {
            GameIO = player.GetComponent<GameIO>();
        }
    }
    
    void Update()
    {
        Timer += Time.deltaTime;
    }
 }
