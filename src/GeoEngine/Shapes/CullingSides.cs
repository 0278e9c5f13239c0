namespace GeoEngine.Shapes
{
    /// <summary>
    /// For each face of a shape, in its own unrotated frame, the bit set of neighbour shape IDs
    /// that hide it (bit n is shape n). 1 is the cube alone; 0 means the face is always drawn.
    /// </summary>
    public struct CullingSides
    {
        public int Top;
        public int Bottom;
        public int Right;
        public int Left;
        public int Front;
        public int Back;

        /// <summary>
        /// Every side gets the same mask.
        /// </summary>
        public CullingSides(int mask)
        {
            Top = mask;
            Bottom = mask;
            Right = mask;
            Left = mask;
            Front = mask;
            Back = mask;
        }
    }
}
