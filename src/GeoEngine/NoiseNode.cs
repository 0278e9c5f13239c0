namespace GeoEngine
{
    /// <summary>
    /// One noise layer of a NoiseSet: fractal Perlin noise with its own permutation. Frequency is
    /// the wavelength of the first octave in blocks; each further octave halves it and halves the
    /// amplitude.
    /// </summary>
    public class NoiseNode
    {
        private readonly PerlinNoise _noise;

        public float Frequency { get; }
        public int Octaves { get; }
        public float Amplitude { get; }

        public NoiseNode(int seed, float frequency, int octaves, float amplitude)
        {
            _noise = new PerlinNoise(seed);
            Frequency = frequency;
            Octaves = octaves;
            Amplitude = amplitude;
        }

        public float Get(float x, float y)
        {
            return _noise.FractalNoise2D(x, y, Octaves, Frequency, Amplitude);
        }

        public float Get(float x, float y, float z)
        {
            return _noise.FractalNoise3D(x, y, z, Octaves, Frequency, Amplitude);
        }
    }
}
