/*
 * Switches a light on or off from the State string: an empty State means on, and any other value
 * means off. ToggleState flips between "" and "1". OnStateChange swaps the glass between OnMat and
 * OffMat, and Update makes the Light's intensity and enabled flag follow IsEnabled.
 */
using UnityEngine;

public class LightControl : ObjectBehaviour
{
    /// <summary>
    /// Stays true until Start applies the real state.
    /// </summary>
    public bool IsEnabled { get; private set; } = true;

    public Light L;
    public GameObject Glass;
    public Material OnMat;
    public Material OffMat;
    void Start()
    {
        OnStateChange();
    }
    void OnEnable()
    {
        OnStateChange();
    }
    void Update()
    {
        if (L != null)
        {
            if (IsEnabled)
            {
                L.intensity = 1;
                if (!L.enabled)
                    L.enabled = true;
            }
            else
            {
                L.intensity = 0;
                if(L.enabled)
                    L.enabled = false;
            }
        }
    }

    public override void OnStateChange()
    {
        // A null State is not equal to "", so it counts as off.
        if (State == "")
        {
            TurnOn();
        }
        else
        {
            TurnOff();
        }
    }
    public void ToggleState()
    {
        if (State == "")
        {
            State = "1";
        }
        else
        {
            State = "";
        }

    }
    private void TurnOn()
    {
        Glass.GetComponent<Renderer>().sharedMaterial = OnMat;
        IsEnabled = true;
    }
    private void TurnOff()
    {
        Glass.GetComponent<Renderer>().sharedMaterial = OffMat;
        IsEnabled = false;
    }
}
