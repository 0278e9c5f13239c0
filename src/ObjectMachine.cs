using Photon.Pun;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks every object it spawns. It saves them into one "ObjectsData" string in a KeySet and
/// rebuilds them from it in a coroutine, looking prototypes up in Prototypes by ID or tag. It also
/// shows or hides spawned objects and world chunks by distance from the main camera, using the
/// view-distance settings. CreateObject is the only place that adds to the tracked list and
/// DestroyObject the only place that removes from it. Entries destroyed by other means stay as null
/// references, which the loops here skip.
/// </summary>
public class ObjectMachine
{
    private readonly List<ObjectBehaviour> _objects = new List<ObjectBehaviour>();

    public IEnumerable<ObjectBehaviour> GetObjects()
    {
        return _objects;
    }

    /// <summary>
    /// Groups objects by prototype ID and writes "ID|x&amp;y&amp;z&amp;r&amp;state;...;|" per
    /// group. Two objects of prototype 3 give
    /// "3|1.5&amp;0&amp;2&amp;90&amp;;4&amp;0&amp;-1&amp;0&amp;open;|". Objects whose tag matches
    /// no prototype are grouped under -1.
    /// </summary>
    public void SaveObjects(KeySet keySet)
    {
        // Called before any number is converted to text, matching the call in LoadObjects before
        // parsing.
        KeySet.CorrectNumberFormat();

        var StringData = new System.Text.StringBuilder();
        var ObjectsSection = new Dictionary<int, List<ObjectBehaviour>>();

        foreach (ObjectBehaviour item in _objects)
        {
            if (item != null)
            {
                int ID = GetObjectID(item.tag);
                if (!ObjectsSection.ContainsKey(ID))
                {
                    ObjectsSection.Add(ID, new List<ObjectBehaviour>());
                }
                ObjectsSection[ID].Add(item);
            }
        }

        foreach ((int ID, List<ObjectBehaviour> objects) in ObjectsSection)
        {
            if (objects.Count > 0)
            {
                StringData.Append(ID);
                StringData.Append('|');

                foreach (ObjectBehaviour item in objects)
                {
                    var itemTransform = item.transform;

                    // Positions are kept to one decimal (1.26 becomes 1.3) and rotation to whole
                    // degrees. Only yaw is stored, matching the Y-only rotation CreateObject
                    // applies.
                    float x = Mathf.Round(itemTransform.position.x * 10f) / 10f;
                    float y = Mathf.Round(itemTransform.position.y * 10f) / 10f;
                    float z = Mathf.Round(itemTransform.position.z * 10f) / 10f;
                    float r = Mathf.Round(itemTransform.rotation.eulerAngles.y);
                    var ObjectState = "";
                    ObjectBehaviour behaviour = itemTransform.GetComponent<ObjectBehaviour>();
                    if (behaviour != null)
                    {
                        // The state text goes through Separators.Strip before it is joined with
                        // '&' into the item record.
                        ObjectState = Separators.Strip(behaviour.State);
                    }
                    string[] ItemData = { x.ToString(), y.ToString(), z.ToString(), r.ToString(), ObjectState };
                    StringData.Append(string.Join('&'.ToString(), ItemData));
                    StringData.Append(';');
                }
                StringData.Append('|');
            }
        }

        keySet.Set("ObjectsData", StringData.ToString());
    }

    /// <summary>
    /// Coroutine that rebuilds the objects saved by SaveObjects. Splitting on '|' gives alternating
    /// ID and item-list entries, so the loop steps by two. The empty entry after the trailing '|'
    /// has no partner and is skipped. Sections whose ID has no prototype, such as -1, are skipped
    /// whole.
    /// </summary>
    public IEnumerator LoadObjects(KeySet keySet)
    {
        KeySet.CorrectNumberFormat();
        var Data = keySet.Get("ObjectsData", "");
        if (Data == "") yield break;

        var ProtoData = Data.Split('|');
        int count = 0;
        for (int i = 0; i < ProtoData.Length; i += 2)
        {
            if ((i + 1 < ProtoData.Length) && int.TryParse(ProtoData[i], out int ID))
            {
                ObjectPrototype OP = GetObjectPrototype(ID);
                if (OP != null)
                {
                    string[] Items = ProtoData[i + 1].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (var item in Items)
                    {
                        string[] ItemData = item.Split('&');

                        // Missing fields keep their defaults, and a failed TryParse also leaves 0,
                        // so a malformed item still spawns at the origin with no state.
                        float x = 0f;
                        float y = 0f;
                        float z = 0f;
                        float rot = 0f;
                        var State = "";
                        if (ItemData.Length > 0) float.TryParse(ItemData[0], out x);
                        if (ItemData.Length > 1) float.TryParse(ItemData[1], out y);
                        if (ItemData.Length > 2) float.TryParse(ItemData[2], out z);
                        if (ItemData.Length > 3) float.TryParse(ItemData[3], out rot);
                        if (ItemData.Length > 4) State = ItemData[4];

                        // No ID is passed, so the object keeps the one generated in Awake unless
                        // its state sets another.
                        CreateObject(OP, new Vector3(x, y, z), rot, State);

                        // count increases per item in every section, so the load yields after
                        // every 50 objects.
                        count++;
                        if (count % 50 == 0)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first tracked object whose tag matches and whose position equals x, y and z
    /// exactly, or null if none does.
    /// </summary>
    public GameObject FindObject(string tag, float x, float y, float z)
    {
        foreach (ObjectBehaviour B in _objects)
        {
            if ((B != null) &&
                (B.transform.position.x == x) &&
                (B.transform.position.y == y) &&
                (B.transform.position.z == z) &&
                (B.tag == tag))
            {
                return B.gameObject;
            }
        }
        return null;
    }

    public ObjectBehaviour FindObjectByID(int ID, bool activeOnly = false)
    {
        for (int i = 0; i < _objects.Count; i++)
        {
            ObjectBehaviour B = _objects[i];
            // With activeOnly set, objects hidden by UpdateObjectsDisplay are skipped.
            if ((B != null) && (activeOnly ? B.gameObject.activeInHierarchy : true))
            {
                if (B.ID == ID)
                {
                    return B;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Placement is refused only when an object with the tag named after the prototype's object
    /// sits at exactly Pos. A prototype without an object always passes.
    /// </summary>
    public bool CanPlace(ObjectPrototype P, Vector3 Pos)
    {
        if (P.Object != null)
        {
            foreach (var GO in GameObject.FindGameObjectsWithTag(P.Object.Get().name))
            {
                if (GO.transform.position == Pos)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Spawns the prototype rotated around Y only. It adds an ObjectBehaviour if the prefab has
    /// none, and starts tracking it. Returns null and tracks nothing when the prototype has no
    /// object.
    /// </summary>
    public ObjectBehaviour CreateObject(ObjectPrototype prot, Vector3 pos, float Rotation, string State = "", int ID = 0)
    {
        if (prot.Object != null)
        {
            Quaternion quaternion = Quaternion.Euler(0, Rotation, 0);
            var Object = UnityEngine.Object.Instantiate((GameObject)prot.Object, pos, quaternion);
            var OC = Object.GetComponent<ObjectBehaviour>();
            if (OC == null)
            {
                OC = Object.AddComponent<ObjectBehaviour>();
            }

            // An empty State is not assigned, so OnStateChange does not run for it. An ID of 0
            // keeps the ID generated in Awake.
            if (State != "")
            {
                OC.State = State;
            }

            if (ID != 0)
            {
                OC.ID = ID;
            }

            OC.InteractiveEvent = prot.InteractiveEvent;

            _objects.Add(OC);
            return OC;
        }
        return null;
    }

    public void DestroyObject(GameObject GO)
    {
        if (GO.GetComponent<ObjectBehaviour>() != null)
        {
            // The component is untracked before destruction so later loops stop seeing it. Objects
            // without the component are still destroyed.
            _objects.Remove(GO.GetComponent<ObjectBehaviour>());
        }
        UnityEngine.Object.Destroy(GO.gameObject);
    }

    public void RotateObject(GameObject GO, float angle, bool absolute = false)
    {
        if (!absolute)
        {
            // For quarter-turn steps the current angle, rounded to whole degrees so 179.99 counts
            // as 180, is first snapped down to a multiple of 90. This way 95 plus 90 gives 180,
            // not 185.
            if (angle % 90 == 0f)
            {
                GO.transform.rotation = Quaternion.Euler(0, Mathf.Floor(Mathf.Round(GO.transform.eulerAngles.y) / 90) * 90, 0);
            }

            GO.transform.rotation = Quaternion.Euler(0, GO.transform.eulerAngles.y + angle, 0);
            return;
        }

        // Absolute mode sets the yaw directly. A relative step that is not a multiple of 90 adds
        // to the current yaw without snapping, so 95 plus 45 gives 140.
        GO.transform.rotation = Quaternion.Euler(0, angle, 0);
    }

    /// <summary>
    /// Only prototypes whose object reports IsLoaded are considered. A null result from Get counts
    /// as no match.
    /// </summary>
    public bool IsObject(string tag)
    {
        foreach (ObjectPrototype prot in Prototypes.Objects)
        {
            if (prot.Object != null && prot.Object.IsLoaded)
            {
                if (prot.Object.Get()?.CompareTag(tag) ?? false)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void UpdateObjectsDisplay()
    {
        // Objects are hidden one chunk width before the chunk limit. With ChunksViewDistance 0.5,
        // the limit is Round(9.5) = 10 chunk widths, giving 9 here. Mathf.Lerp clamps settings
        // outside 0 to 1.
        float preventChunkGenerationDistance = GetChunkDistanceLimit() - GeoEngine.World.CHUNK_SIZE;
        float objectsDistance = Mathf.Round(Mathf.Lerp(20, 80, Settings.ObjectsViewDistance));

        if (Camera.main != null)
        {
            foreach (ObjectBehaviour OB in _objects)
            {
                if (OB != null)
                {
                    GameObject GO = OB.gameObject;

                    // Objects use full 3D distance to the camera, compared with the smaller of the
                    // two limits. ObjectsViewDistance 0.5 gives 50 units.
                    if (UnityEngine.Vector3.Distance(GO.transform.position, Camera.main.transform.position) < Math.Min(objectsDistance, preventChunkGenerationDistance))
                    {
                        if (!GO.activeInHierarchy)
                        {
                            GO.SetActive(true);
                        }
                    }
                    else if (GO.activeInHierarchy)
                    {
                        GO.SetActive(false);
                    }
                }
            }
        }
    }

    public void UpdateChunksDisplay(GeoEngine.World World)
    {
        float distance = GetChunkDistanceLimit();

        if (Camera.main != null)
        {
            // Chunks are compared on the horizontal plane only, using camera x and z.
            var PlayerPosition = new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.z);

            foreach (var pair in World.Chunks.GetData())
            {
                var node = pair.Value;

                if (node.Body != null)
                {
                    var chunk = node.Body.gameObject;
                    // The chunk position is shifted by 8 on x and by -8 on z before the distance
                    // is measured.
                    var ChunkPosition = new Vector2(
                        chunk.transform.position.x + 8f,
                        chunk.transform.position.z - 8f
                    );

                    if (Vector2.Distance(PlayerPosition, ChunkPosition) < distance)
                    {
                        if (!chunk.activeInHierarchy)
                        {
                            chunk.SetActive(true);
                        }
                    }
                    else
                    {
                        if (chunk.activeInHierarchy)
                        {
                            chunk.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    static float GetChunkDistanceLimit()
    {
        return Mathf.Round(Mathf.Lerp(3f, 16f, Settings.ChunksViewDistance)) * GeoEngine.World.CHUNK_SIZE;
    }

    /// <summary>
    /// Returns the ID of the first prototype whose object carries the tag, or -1 when none does;
    /// SaveObjects groups untagged items under that value.
    /// </summary>
    public static int GetObjectID(string tag)
    {
        foreach (ObjectPrototype prot in Prototypes.Objects)
        {
            if ((prot.Object != null) && (prot.Object.Get() != null) && (prot.Object.Get().CompareTag(tag)))
            {
                return prot.ID;
            }
        }
        return -1;
    }

    /// <summary>
    /// Linear search returning the first prototype with a matching ID, or null. The block and
    /// weapon lookups below follow the same pattern.
    /// </summary>
    public static ObjectPrototype GetObjectPrototype(int ID)
    {
        foreach (ObjectPrototype prot in Prototypes.Objects)
        {
            if (ID == prot.ID)
            {
                return prot;
            }
        }
        return null;
    }

    public ObjectPrototype GetObjectPrototype(string tag)
    {
        foreach (ObjectPrototype prot in Prototypes.Objects)
        {
            if ((prot.Object != null) && (prot.Object.Get() != null) && (prot.Object.Get().CompareTag(tag)))
            {
                return prot;
            }
        }
        return null;
    }

    public static BlockPrototype GetBlockPrototype(int ID)
    {
        foreach (BlockPrototype prot in Prototypes.Blocks)
        {
            if (ID == prot.ID)
            {
                return prot;
            }
        }
        return null;
    }

    public static WeaponPrototype GetWeaponPrototype(int ID)
    {
        foreach (WeaponPrototype prot in Prototypes.Weapons)
        {
            if (ID == prot.ID)
            {
                return prot;
            }
        }
        return null;
    }
}
