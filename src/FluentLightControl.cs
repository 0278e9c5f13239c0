/*
 * Drives a coloured light from the State string. OnStateChange parses State as an index into
 * Colors: a valid index gives the glass that material and the light its colour, and any other
 * value switches to OffMat and off. ToggleState steps through every colour and then the off state.
 * Update makes the Light's intensity and enabled flag follow IsEnabled.
 */
using UnityEngine;

public class FluentLightControl : ObjectBehaviour
{
    public bool IsEnabled { get; private set; } = true;

    public Material[] Colors;
    public Light L;
    public GameObject Glass;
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
        int ParsedState = 0;
        // If the parse fails, the value is 0, so an empty State lights the first colour.
        int.TryParse(State, out ParsedState);

        if(ParsedState >= 0 && ParsedState < Colors.Length)
        {
            TurnOn(Colors[ParsedState]);
        }
        else
        {
            TurnOff();
        }
    }
    public void ToggleState()
    {
        int ParsedState = 0;
        int.TryParse(State, out ParsedState);
        ParsedState++;
        // The index Colors.Length itself is kept as the off state. With 3 colours the cycle is
        // 0→1→2→3 (off)→0.
        if (ParsedState > Colors.Length)
            ParsedState = 0;

        State = ParsedState.ToString();
    }
    private void TurnOn(Material Mat)
    {
        Glass.GetComponent<Renderer>().sharedMaterial = Mat;
        // The light takes its colour from the material's main colour.
        L.color = Mat.color;
        IsEnabled = true;
    }
    private void TurnOff()
    {
        Glass.GetComponent<Renderer>().sharedMaterial = OffMat;
        IsEnabled = false;
    }
}
