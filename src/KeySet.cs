/*
 * Stores string key/value pairs and turns them into one flat string in which each key and each
 * value is followed by a single separator character; Parse reads that format back into a new set.
 * The typed setters and getters convert ints, floats and bools to and from text, and return the
 * caller's fallback when a key is missing or its text does not parse. CorrectNumberFormat runs
 * before float formatting, serializing and parsing, so floats are written and read with "." as the
 * decimal mark.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;

public class KeySet
{
    public Dictionary<string, string> Data = new Dictionary<string, string>();
    public char Separator = Separators.D;

    public const char DefaultSeparator = Separators.D;

    public void Set(string key, string value)
    {
        // Setting an existing key overwrites its value, so a key never appears twice.
        if (Data.ContainsKey(key) == false) Data.Add(key, value);
        else Data[key] = value;
    }

    public void SetInt(string key, int val = 0)
    {
        Set(key, val.ToString());
    }

    public void SetFloat(string key, float val = 0)
    {
        // Forcing the culture first makes 1.5 format as "1.5" and not "1,5" under a comma-decimal
        // locale.
        CorrectNumberFormat();
        
        Set(key, val.ToString());
    }

    public void SetBool(string key, bool val = false)
    {
        Set(key, val.ToString());
    }

    public string Get(string key, string alt = "")
    {
        if (!Data.TryGetValue(key, out string val))
        {
            return alt;
        }
        return val;
    }

    public int GetInt(string key, int alt = 0)
    {
        // A missing key gives "" from Get, which fails to parse, so both missing and non-numeric
        // values return alt.
        if (!int.TryParse(Get(key), out int val))
        {
            return alt;
        }
        return val;
    }

    public float GetFloat(string key, float alt = 0)
    {
        CorrectNumberFormat();

        if (!float.TryParse(Get(key), out float val))
        {
            return alt;
        }
        return val;
    }

    public bool GetBool(string key, bool alt = false)
    {
        if (!bool.TryParse(Get(key), out bool val))
        {
            return alt;
        }
        return val;
    }

    public bool HasKey(string key)
    {
        return Data.ContainsKey(key);
    }

    public void Clear()
    {
        Data.Clear();
    }

    public override string ToString()
    {
        CorrectNumberFormat();

        StringBuilder builder = new StringBuilder();
        foreach (var entry in Data)
        {
            // Separator characters inside a key or value become '?', so the output still splits
            // into pairs; for example, key "a¡b" is written as "a?b".
            string key = Separators.Strip(entry.Key, Separator);
            string value = Separators.Strip(entry.Value, Separator);
            builder.Append(key);
            builder.Append(Separator);
            builder.Append(value);
            // Every value gets a trailing separator, so {x: 1} with '¡' becomes "x¡1¡".
            builder.Append(Separator);
        }
        return builder.ToString();
    }

    public string ToString(char sep)
    {
        // The separator is stored on the instance, so later ToString() calls use it too.
        Separator = sep;
        return ToString();
    }

    public static KeySet Parse(string s, char separator = Separators.D)
    {
        CorrectNumberFormat();

        KeySet set = new KeySet { Separator = separator };
        var split = s.Split(separator);
        // The trailing separator leaves an empty last element; "x¡1¡" splits into ["x","1",""],
        // and the i + 1 check skips the unpaired "" at i = 2.
        for (int i = 0; i < split.Length; i += 2)
        {
            if (i + 1 < split.Length)
            {
                string key = split[i];
                string value = split[i + 1];
                set.Set(key, value);
            }
        }
        return set;
    }

    public static void CorrectNumberFormat()
    {
        // CreateSpecificCulture gives an editable copy; it is installed only when its decimal mark
        // is not "." and then becomes both the default for new threads and the culture of the
        // current thread.
        var culture = CultureInfo.CreateSpecificCulture(CultureInfo.CurrentCulture.Name);
        if (culture.NumberFormat.NumberDecimalSeparator != ".")
        {
            culture.NumberFormat.NumberDecimalSeparator = ".";
            culture.NumberFormat.CurrencyDecimalSeparator = ".";
            culture.NumberFormat.PercentDecimalSeparator = ".";

            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
