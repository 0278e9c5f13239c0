/*
 * Keeps a car's control flag, body colour and lights in step with the game each frame. Start
 * caches this object's ObjectBehaviour and CarUserControl and the GameIO on the object named
 * Player. Update then does four things: it gives control only to the car GameIO reports as
 * controlled, lets Q toggle that car's lights, paints the coloured renderers from a palette picked
 * by OB.ID, and swaps light materials to match. RequestSit is how a car becomes the controlled
 * one.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class CarObj : MonoBehaviour
{
    /// <summary>
    /// Palette for the body colour; cars whose IDs are equal modulo its length get the same colour.
    /// </summary>
    public Material[] Colors = new Material[]{};

    public Renderer[] ColoredElements = new Renderer[] { };

    public Light[] Lights = new Light[] { };

    public Renderer[] LightElements = new Renderer[] { };

    public Transform PlayerSpawn;

    public bool ReplaceDefaultMaterial = false;
    public Material DefaultMaterial;

    public Material OriginalLightMat;
    public Material LightMat;

    public bool IsControlled { get; private set; }
    public bool LightsEnabled { get; private set; }

    GameIO GameIO;
    CarUserControl CarUserControl;

    [HideInInspector]
    public ObjectBehaviour OB;

    void Start()
    {
        OB = GetComponent<ObjectBehaviour>();
        CarUserControl = GetComponent<CarUserControl>();

        var player = GameObject.Find("Player");
        if(player != null)
        {
            GameIO = player.GetComponent<GameIO>();
        }
    }

    void Update()
    {
        // All three references are required. Without GameIO, for example when no Player object
        // exists, the car never becomes controllable and Q never toggles its lights.
        if (GameIO != null && OB != null && CarUserControl != null)
        {
            CarUserControl.canControl = GameIO.ControlledCar == gameObject;
            IsControlled = CarUserControl.canControl;

            if (CarUserControl.canControl)
            {
                if (Input.GetKeyUp(KeyCode.Q))
                {
                    LightsEnabled = !LightsEnabled;
                }
            }
        }

        if (OB != null && ColoredElements != null && Colors != null)
        {
            foreach (var element in ColoredElements)
            {
                if (element != null)
                {
                    // The index is |ID| mod palette length. For example, ID -7 with three colours
                    // gives 7 % 3 = 1, so Colors[1] is used.
                    Material NewMat = Colors[Mathf.Abs(OB.ID) % Colors.Length];
                    // In replace mode only the slots holding DefaultMaterial are swapped, and
                    // other materials on the renderer are left alone. Otherwise the renderer's
                    // single shared material is replaced outright, and only when it differs.
                    if (ReplaceDefaultMaterial && DefaultMaterial != null)
                    {
                        var i = 0;
                        var newMats = element.sharedMaterials;

                        foreach (var mat in element.sharedMaterials)
                        {
                            if (mat == DefaultMaterial)
                            {
                                newMats[i] = NewMat;
                            }
                            i++;
                        }

                        // The edited array is assigned back so the renderer picks up the swapped
                        // slots.
                        element.sharedMaterials = newMats;
                    } else if (element.sharedMaterial != NewMat && NewMat != null)
                    {
                        element.sharedMaterial = NewMat;
                    }
                }
            }
        }

        foreach (var light in Lights)
        {
            if (light != null)
            {
                light.enabled = LightsEnabled;
            }
        }

        foreach (var renderer in LightElements)
        {
            if (renderer != null)
            {
                for (var i = 0; i < renderer.sharedMaterials.Length; i++)
                {
                    if (LightsEnabled)
                    {
                        // Slots are matched by material name, not by reference. The second test
                        // skips slots that already hold the target, so the array is rewritten only
                        // when a swap is needed.
                        if (renderer.sharedMaterials[i].name == OriginalLightMat.name && renderer.sharedMaterials[i] != LightMat)
                        {
                            var newMats = renderer.sharedMaterials;
                            newMats[i] = LightMat;

                            renderer.sharedMaterials = newMats;
                        }
                    }
                    else
                    {
                        if (renderer.sharedMaterials[i].name == LightMat.name && renderer.sharedMaterials[i] != OriginalLightMat)
                        {
                            var newMats = renderer.sharedMaterials;
                            newMats[i] = OriginalLightMat;

                            renderer.sharedMaterials = newMats;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// After this call, each car whose components were found compares itself with
    /// GameIO.ControlledCar on its next Update and sets canControl to match.
    /// </summary>
    public void RequestSit()
    {
        if(GameIO != null)
        {
            GameIO.Nav(GameState.CarControl);
            GameIO.ControlledCar = gameObject;
        }
    }
}
