namespace GeoEngine
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Sets every element of the array to value.
        /// </summary>
        public static void Fill<T>(this T[] array, T value)
        {
            for (var i = 0; i < array.Length; i++)
            {
                array[i] = value;
            }
        }
    }
}
