using System;
using System.Text;

namespace GeoEngine
{
    /// <summary>
    /// Packs small integers into one number, and text into base64.
    /// </summary>
    public static class Data
    {
        /// <summary>
        /// Mixed-radix packing: values[0] is the lowest digit. Each value must lie in
        /// 0..radices[i]-1, and the product of the radices must fit in an int.
        /// Example: {3, 2} with radices {16, 16} gives 3 + 2 * 16 = 35.
        /// </summary>
        public static int Encode(int[] values, int[] radices)
        {
            var result = 0;
            for (var i = values.Length - 1; i >= 0; i--)
            {
                result = result * radices[i] + values[i];
            }
            return result;
        }

        /// <summary>
        /// The inverse of Encode with the same radices.
        /// </summary>
        public static int[] Decode(int encoded, int[] radices)
        {
            var values = new int[radices.Length];
            for (var i = 0; i < radices.Length; i++)
            {
                values[i] = encoded % radices[i];
                encoded /= radices[i];
            }
            return values;
        }

        public static string EncodeBase64String(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
        }

        public static string DecodeBase64String(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? ""));
        }
    }
}
