/*
 * Defines the separator characters and replaces them with '?' in text, so the text cannot break a
 * string split on those characters.
 */
using System;

public class Separators
{
    public const char A = '&';
    public const char B = ';';
    public const char C = '|';
    public const char D = '¡';
    public const char E = '¿';
    public const char F = '<';
    public const char G = '>';

    public static char[] All
    {
        // A new array is built on each call.
        get { return new char[] { A, B, C, D, E, F, G }; }
    }

    public static string Strip(string input)
    {
        foreach (char c in All)
        {
            input = input.Replace(c, '?');
        }
        return input;
    }

    public static string Strip(string input, char ch)
    {
        return input.Replace(ch, '?');
    }

    public static string Strip(string input, char[] chs)
    {
        foreach (char c in chs)
        {
            input = input.Replace(c, '?');
        }
        return input;
    }
}
