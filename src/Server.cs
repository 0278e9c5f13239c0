/*
 * Serializable server entry: a name, a key and a maximum online count.
 */
using UnityEngine;

[System.Serializable]
public class Server
{
    public string Name;
    public string Key;
    public int MaxOnline;
}
