/*
 * JsonUtility cannot read a top-level JSON array, so this wraps the array as the "array" field of
 * an object before parsing. For example, "[1,2]" becomes "{ \"array\": [1,2]}".
 */
using UnityEngine;

public class JsonHelper
{
    public static T[] ParseArray<T>(string json)
    {
        string newJson = "{ \"array\": " + json + "}";
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
        return wrapper.array;
    }

    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] array;
    }
}
