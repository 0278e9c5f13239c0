/*
 * Base component for placed objects. At Awake it gives each object an integer ID, unique within a
 * static list shared by all instances. It holds a string State, and setting it calls the
 * OnStateChange hook. It also holds an optional callback that Interact invokes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectBehaviour : MonoBehaviour
{
    private static readonly List<int> ObjectIDs = new List<int>();
    public int ID { get; set; }
    public Action<GameObject, ObjectBehaviour> InteractiveEvent { get; set; }
    private string state = "";
    public string State
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
            OnStateChange();
        }
    }

    void Awake()
    {
        ID = GenerateID();
    }

    public bool IsInteractive
    {
        get => InteractiveEvent != null;
    }

    public void Interact()
    {
        if (IsInteractive)
        {
            InteractiveEvent(gameObject, this);
        }
    }

    /// <summary>
    /// Adds the hashes of position and name, then increments past any value already taken. IDs are
    /// added to the list here but never removed from it.
    /// </summary>
    private int GenerateID()
    {
        int posID = this.transform.position.GetHashCode();
        int nameID = this.name.GetHashCode();
        int genID = posID + nameID;
        while (ObjectIDs.Contains(genID))
        {
            genID++;
        }

        ObjectIDs.Add(genID);
        return genID;
    }

    public virtual void OnStateChange() { }
}
