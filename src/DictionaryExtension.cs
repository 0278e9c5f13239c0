using System.Collections.Generic;

public static class DictionaryExtension
{
    //Добавляем значение в словарь. Если ключ существует, пушим с заменой значения.
    public static void Push<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value)
    {
        // Overwrites an existing key instead of throwing as Dictionary.Add would, so repeated
        // pushes of one key are allowed.
        if (dict.ContainsKey(key))
        {
            dict[key] = value;
        } else {
            dict.Add(key, value);
        }
    }
    
    //Достаём значение из словаря
    public static TValue Pop<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key)
    {
        TValue tmp;
        // On a missing key TryGetValue leaves default(TValue), so absence and a stored default
        // look the same to the caller.
        dict.TryGetValue(key, out tmp);
        return tmp;
    }
    
    //Альтернативная функция для Pop
    public static TValue Pop<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue alt)
    {
        TValue tmp;
        if (dict.TryGetValue(key, out tmp))
        {
            return tmp;
        } else {
            return alt;
        }
    }
}
