/*
 * Produces integer seeds: a random one from 1 to 999999, or one read from text.
 */
using System;
using UnityEngine;

namespace GeoEngine
{
    public static class Seed
    {
        public const int MaxValue = 1000000;

        public static int Generate()
        {
            return UnityEngine.Random.Range(1, MaxValue);
        }
        
        public static int Parse(string text)
        {
            if (int.TryParse(text, out int seed))
            {
                return seed;
            }
            
            
            // For text that is not an integer, the seed is 10^length mod 1000000 (0 from six
            // characters on) plus the character codes, then made positive and reduced. For
            // example, "ab" gives 100 + 97 + 98 = 295.
            int hash = (int) (System.Numerics.BigInteger.Pow(10, text.Length) % MaxValue);
            for (int i = 0; i < text.Length; i++)
            {
                hash += text[i];
            }
            if (hash < 0)
            {
                hash *= -1;
            }
            hash %= MaxValue;
            return hash;
        }
    }
}
