using System.Collections.Generic;
using GeoEngine.Structures;
using UnityEngine;

namespace GeoEngine
{
    /// <summary>
    /// The terrain of a seed: a height for every column, caves and tree positions, on the noise
    /// layers of a NoiseSet. Heights are fractions of World.MAX_BLOCK_HEIGHT; the sea stands at
    /// SeaLevel blocks (World fills water below y 24).
    /// </summary>
    public static class Generator
    {
        public const int SeaLevel = 24;

        /// <summary>
        /// Trees are looked for on a grid of this many blocks, at most one per cell.
        /// </summary>
        private const int TreeCellSize = 8;

        private static World _world;
        private static NoiseSet _noise;
        private static List<Offset3> _trees;

        public static int Seed { get; private set; }

        /// <summary>
        /// Starts a new terrain for seed, shaped by the world's settings (LandscapeType,
        /// SurfaceType, Width and the generation flags) as they are when it is read.
        /// </summary>
        public static void Init(int seed, World world)
        {
            Seed = seed;
            _world = world;
            _noise = new NoiseSet(seed);
            _trees = null;
        }

        /// <summary>
        /// The ground position under each structure: the block above the surface of its column.
        /// Worked out on first use after Init, from the world's settings at that time.
        /// </summary>
        public static List<Offset3> Trees => _trees ??= FindTrees();

        /// <summary>
        /// The landscape height of column (x, z) as a fraction of World.MAX_BLOCK_HEIGHT, by the
        /// world's LandscapeType: 0 mountains, 1 plains, 2 flat, 3 ocean, 4 rocks.
        /// </summary>
        public static float GenerateHeight(int x, int z)
        {
            var terrain = _noise.Terrain.Get(x, z);
            var hills = _noise.Hills.Get(x, z);
            var ground = _noise.Ground.Get(x, z);
            float height;

            switch (_world.LandscapeType)
            {
                case 0:
                    var peak = Mathf.Max(0f, _noise.PeakMountains.Get(x, z));
                    height = 0.3f + terrain * 0.12f + hills * 0.05f + ground * 0.02f + peak * peak * 0.6f;
                    break;
                case 1:
                    height = 0.29f + terrain * 0.04f + hills * 0.02f + ground * 0.01f;
                    break;
                case 2:
                    height = 0.3f;
                    break;
                case 3:
                    height = 0.19f + terrain * 0.12f + hills * 0.05f + ground * 0.01f;
                    break;
                case 4:
                    // Rocks rise in terraces of flat tops and sheer steps.
                    var rock = Mathf.Max(0f, _noise.RockyMountains.Get(x, z)) * (1f + _noise.RockyMountainsHeight.Get(x, z));
                    height = 0.28f + terrain * 0.05f + ground * 0.01f + Mathf.Floor(rock * 6f) / 6f * 0.25f;
                    break;
                default:
                    height = 0.3f + terrain * 0.1f + hills * 0.05f;
                    break;
            }
            return Mathf.Clamp(height, 0f, 0.95f);
        }

        /// <summary>
        /// The top solid block's y for a height from GenerateHeight, kept between 1 and two below
        /// World.MAX_BLOCK_HEIGHT.
        /// </summary>
        public static int GetHeight(float height)
        {
            return Mathf.Clamp((int)(height * World.MAX_BLOCK_HEIGHT), 1, World.MAX_BLOCK_HEIGHT - 2);
        }

        /// <summary>
        /// Whether the cell is carved out of the ground. The two lowest rows are never carved, so
        /// the world keeps a floor.
        /// </summary>
        public static bool IsCave(int x, int y, int z)
        {
            if (y < 2) return false;
            var value = _noise.Cave.Get(x, y * 1.5f, z) + _noise.CaveBase.Get(x, y, z);
            return value > 0.45f;
        }

        /// <summary>
        /// A small top view of the world's terrain, one pixel per few columns: grey by height, the
        /// sea blue when the world has water.
        /// </summary>
        public static Texture2D CreateWorldPreview()
        {
            var width = _world.BlockWidth;
            var size = Mathf.Min(128, width);
            var step = width / size;
            var preview = new Texture2D(size, size) { filterMode = FilterMode.Point };

            for (var px = 0; px < size; px++)
            {
                for (var pz = 0; pz < size; pz++)
                {
                    var value = GenerateHeight(px * step - _world.BlockHalfWidth, pz * step - _world.BlockHalfWidth);
                    var color = GetHeight(value) < SeaLevel && _world.GenerateWater
                        ? Color.blue
                        : Color.Lerp(Color.black, Color.white, value);
                    preview.SetPixel(px, pz, color);
                }
            }
            preview.Apply();
            return preview;
        }

        private static WorldStruct GetStruct(int surfaceType)
        {
            switch (surfaceType)
            {
                case 0: return WorldStructs.Tree;
                case 1: return WorldStructs.Cactus;
                case 2: return WorldStructs.PineTree;
                default: return null;
            }
        }

        /// <summary>
        /// In every grid cell the column with the highest Trees noise is a candidate; it gets a
        /// structure where the TreesFactor noise (forest patches) passes the surface type's
        /// threshold and the ground suits it: above the sea, on grass for trees, and not over a
        /// cave. Candidates keep off the cell borders by the structure's radius, and the world's
        /// outer ring stays clear.
        /// </summary>
        private static List<Offset3> FindTrees()
        {
            var trees = new List<Offset3>();
            var structure = GetStruct(_world.SurfaceType);
            if (!_world.GenerateTrees || structure == null) return trees;

            var radius = structure.Radius;
            var threshold = _world.SurfaceType == 1 ? 0.2f : -0.1f;
            var min = -_world.BlockHalfWidth + radius + 1;
            var max = _world.BlockHalfWidth - radius - 2;

            for (var cellX = min; cellX <= max; cellX += TreeCellSize)
            {
                for (var cellZ = min; cellZ <= max; cellZ += TreeCellSize)
                {
                    if (_noise.TreesFactor.Get(cellX, cellZ) < threshold) continue;

                    var best = float.MinValue;
                    var bestX = 0;
                    var bestZ = 0;
                    for (var x = cellX + radius; x < cellX + TreeCellSize - radius && x <= max; x++)
                    {
                        for (var z = cellZ + radius; z < cellZ + TreeCellSize - radius && z <= max; z++)
                        {
                            var value = _noise.Trees.Get(x, z);
                            if (value <= best) continue;
                            best = value;
                            bestX = x;
                            bestZ = z;
                        }
                    }
                    if (best == float.MinValue) continue;

                    var height = GetHeight(GenerateHeight(bestX, bestZ));
                    if (height < SeaLevel && (_world.GenerateWater || _world.SurfaceType == 0)) continue;
                    if (_world.GenerateCaves && _world.CanBuild(bestX, height, bestZ) && IsCave(bestX, height, bestZ)) continue;

                    trees.Add(new Offset3(bestX, height + 1, bestZ));
                }
            }
            return trees;
        }
    }
}
