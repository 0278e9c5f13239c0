/*
 * Creates a fixed group of read-only NoiseNode generators from one seed. Each field gets its own
 * seed derived from the argument, so one value reproduces the whole group.
 */
namespace GeoEngine
{
    public class NoiseSet
    {
        public readonly NoiseNode Terrain;
        public readonly NoiseNode Hills;
        public readonly NoiseNode PeakMountains;
        public readonly NoiseNode Ground;
        public readonly NoiseNode RockyMountains;
        public readonly NoiseNode RockyMountainsHeight;

        public readonly NoiseNode Trees;
        public readonly NoiseNode TreesFactor;


        public readonly NoiseNode Cave;
        public readonly NoiseNode CaveBase;


        public readonly NoiseNode Grass;

        /// <summary>
        /// Seeds are the argument, the argument times 2 to 9, or the argument plus 1 or 2. For
        /// example, seed 10 gives Terrain 10, Hills 20, Trees 11, TreesFactor 12 and Grass 90.
        /// </summary>
        public NoiseSet(int seed)
        {
            Terrain = new NoiseNode(seed, 300, 5, 1);
            Hills = new NoiseNode(seed * 2, 100, 5, 1);
            PeakMountains = new NoiseNode(seed * 3, 400, 5, 1);
            Ground = new NoiseNode(seed * 4, 60, 5, 1);
            RockyMountains = new NoiseNode(seed * 5, 50, 5, 1);
            RockyMountainsHeight = new NoiseNode(seed * 6, 50, 5, 1);

            Trees = new NoiseNode(seed + 1, 3, 5, 1);
            TreesFactor = new NoiseNode(seed + 2, 40, 5, 1);


            Cave = new NoiseNode(seed * 7, 50, 2, 1);
            CaveBase = new NoiseNode(seed * 8, 80, 1, 0.25f);

            Grass = new NoiseNode(seed * 9, 5, 8, 1);
        }
    }
}
