/*
 * Gradient noise in one, two and three dimensions over a seeded permutation table, plus fractal
 * sums of several octaves. The constructor fills and shuffles the table. Each NoiseND call hashes
 * the lattice corners around a point through the table, takes a gradient dot product at each
 * corner and blends the results with a smoothed weight. The FractalNoise methods call these
 * repeatedly at doubling frequencies.
 */
using UnityEngine;

namespace GeoEngine
{
    public class PerlinNoise
    {
        private const int B = 0x100;
        private readonly int[] perm = new int[512];

        public PerlinNoise(int seed)
        {
            // InitState reseeds Unity's shared Random, which also affects other code drawing from
            // it. The same seed always gives the same table.
            Random.InitState(seed);

            int i;

            for (i = 0; i < B; i++) perm[i] = i;

            // i leaves the fill loop at 256, so this swaps entries 255 down to 1, each with a
            // random slot from 0 to 255.
            while (--i != 0)
            {
                int k;
                int j = perm[i];
                k = UnityEngine.Random.Range(0, B);
                perm[i] = perm[k];
                perm[k] = j;
            }

            // Copying the table into the upper half lets nested lookups such as perm[i + perm[j]],
            // with both terms up to 255, stay below 512.
            for (i = 0; i < B; i++) perm[B + i] = perm[i];
        }

        private float FADE(float t)
        {
            // Computes 6t^5 - 15t^4 + 10t^3, which is 0 at t = 0 and 1 at t = 1, with a flat slope
            // at both ends so neighbouring cells join smoothly.
            return t * t * t * (t * (t * 6 - 15) + 10);
        }

        private float LERP(float t, float a, float b)
        {
            return a + t * (b - a);
        }

        private float GRAD1(int hash, float x)
        {
            int h = hash & 15;
            // Gradient size is 1 to 8, and bit 3 sets the sign: hash 10 gives -3.
            float grad = 1f + (h & 7);
            if ((h & 8) != 0) grad = -grad;
            return (grad * x);
        }

        private float GRAD2(int hash, float x, float y)
        {
            int h = hash & 7;
            float u = h < 4 ? x : y;
            float v = h < 4 ? y : x;
            // Bits of h pick and sign the terms, with v doubled: h = 6 uses u = y and v = x and
            // returns y - 2x.
            return ((h & 1) != 0 ? -u : u) + ((h & 2) != 0 ? -2.0f * v : 2.0f * v);
        }


        private float GRAD3(int hash, float x, float y, float z)
        {
            int h = hash & 15;
            float u = h < 8 ? x : y;
            // For example, h = 13 gives u = y and v = z; bit 0 then negates u, so the result is z
            // - y.
            float v = h < 4 ? y : h == 12 || h == 14 ? x : z;
            return ((h & 1) != 0 ? -u : u) + ((h & 2) != 0 ? -v : v);
        }

        private float Noise1D(float x)
        {
            int bx0 = (int) Mathf.Floor(x);

            int i;

            // rx0 is the offset inside the cell, from 0 to just under 1. The gradient terms vanish
            // at rx0 = 0, so the noise is 0 at every integer input.
            float rx0 = x - bx0;
            float rx1 = rx0 - 1;

            // + binds tighter than &, so this is (bx0 + 1) & 255. With x = -0.5, bx0 is -1 and rx0
            // is 0.5, and the indices wrap to 255 and 0. The pattern therefore repeats every 256
            // units.
            i = bx0 + 1 & (B - 1);
            bx0 &= (B - 1);


            float sx = FADE(rx0);

            float u = GRAD1(perm[bx0], rx0);
            float v = GRAD1(perm[i], rx1);

            return 0.188f * LERP(sx, u, v);
        }

        private float Noise2D(float x, float y)
        {
            int bx0 = (int) Mathf.Floor(x);
            int by0 = (int) Mathf.Floor(y);

            int i, j, b00, b10, b01, b11;

            float sx, sy, a, b;

            float rx0 = x - bx0;
            float ry0 = y - by0;
            float rx1 = rx0 - 1;
            float ry1 = ry0 - 1;

            i = bx0 + 1 & (B - 1);
            j = by0 + 1 & (B - 1);

            bx0 &= (B - 1);
            by0 &= (B - 1);

            sx = FADE(rx0);
            sy = FADE(ry0);


            // Corner hashes nest the y lookup inside the x lookup. Values are blended along y
            // first, then the two results are blended along x.
            b00 = perm[bx0 + perm[by0]];
            b10 = perm[i + perm[by0]];
            b01 = perm[bx0 + perm[j]];
            b11 = perm[i + perm[j]];


            var u = GRAD2(b00, rx0, ry0);
            var v = GRAD2(b01, rx0, ry1);
            a = LERP(sy, u, v);

            u = GRAD2(b10, rx1, ry0);
            v = GRAD2(b11, rx1, ry1);
            b = LERP(sy, u, v);

            return 0.507f * LERP(sx, a, b);
        }

        private float Noise3D(float x, float y, float z)
        {
            int bx0 = (int) Mathf.Floor(x);
            int by0 = (int) Mathf.Floor(y);
            int bz0 = (int) Mathf.Floor(z);

            int i, j, k;

            float sx, sy, sz, a, b, c, d;

            float rx0 = x - bx0;
            float ry0 = y - by0;
            float rz0 = z - bz0;
            float rx1 = rx0 - 1;
            float ry1 = ry0 - 1;
            float rz1 = rz0 - 1;

            i = bx0 + 1 & (B - 1);
            j = by0 + 1 & (B - 1);
            k = bz0 + 1 & (B - 1);

            bx0 &= (B - 1);
            by0 &= (B - 1);
            bz0 &= (B - 1);

            sx = FADE(rx0);
            sy = FADE(ry0);
            sz = FADE(rz0);

            var u = GRAD3(perm[bx0 + perm[by0 + perm[bz0]]], rx0, ry0, rz0);
            var v = GRAD3(perm[bx0 + perm[by0 + perm[k]]], rx0, ry0, rz1);
            c = LERP(sz, u, v);
            u = GRAD3(perm[bx0 + perm[j + perm[bz0]]], rx0, ry1, rz0);
            v = GRAD3(perm[bx0 + perm[j + perm[k]]], rx0, ry1, rz1);
            d = LERP(sz, u, v);
            a = LERP(sy, c, d);

            u = GRAD3(perm[i + perm[by0 + perm[bz0]]], rx1, ry0, rz0);
            v = GRAD3(perm[i + perm[by0 + perm[k]]], rx1, ry0, rz1);
            c = LERP(sz, u, v);
            u = GRAD3(perm[i + perm[j + perm[bz0]]], rx1, ry1, rz0);
            v = GRAD3(perm[i + perm[j + perm[k]]], rx1, ry1, rz1);
            d = LERP(sz, u, v);
            b = LERP(sy, c, d);

            return 0.936f * LERP(sx, a, b);
        }

        public float FractalNoise1D(float x, int octNum, float frq, float amp)
        {
            float gain = 1;
            float sum = 0;

            for (int i = 0; i < octNum; i++)
            {
                // Octave k samples at frequency 2^k/frq with weight amp/2^k, so three octaves use
                // weights amp, amp/2 and amp/4. With octNum 0 the sum is 0.
                sum += Noise1D(x * gain / frq) * amp / gain;
                gain *= 2f;
            }

            return sum;
        }

        public float FractalNoise2D(float x, float y, int octNum, float frq, float amp)
        {
            float gain = 1;
            float sum = 0;

            for (int i = 0; i < octNum; i++)
            {
                sum += Noise2D(x * gain / frq, y * gain / frq) * amp / gain;
                gain *= 2f;
            }

            return sum;
        }

        public float FractalNoise3D(float x, float y, float z, int octNum, float frq, float amp)
        {
            float gain = 1;
            float sum = 0;

            for (int i = 0; i < octNum; i++)
            {
                sum += Noise3D(x * gain / frq, y * gain / frq, z * gain / frq) * amp / gain;
                gain *= 2f;
            }

            return sum;
        }
    }
}
