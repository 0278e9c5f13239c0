using UnityEngine;

/// <summary>
/// Alternates two lamp groups on a 3 second cycle, each shown for 1.5 seconds.
/// </summary>
public class SpruceLamps : MonoBehaviour
{
    float Timer = 0;
    public GameObject Lamps0;
    public GameObject Lamps1;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        Timer = Timer + Time.deltaTime;
        // Resetting to zero drops any overshoot past 3, so the cycle drifts slightly with frame
        // time.
        if (Timer > 3)
            Timer = 0;

        if(Timer < 1.5f)
        {
            Lamps0.SetActive(true);
            Lamps1.SetActive(false);
        }
        else
        {
            Lamps0.SetActive(false);
            Lamps1.SetActive(true);
        }
    }
}
