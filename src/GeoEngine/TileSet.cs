/*
 * Builds one square texture atlas from the per-side textures of a set of block prototypes, as a
 * coroutine. It first waits for DynamicResourcesLoader, then groups identical textures by instance
 * ID into TileEntity records, each listing every atlas id (block id plus Side offset) that uses
 * it. It lays the records out on the smallest square grid that fits them and stores each tile's UV
 * centre in _atlas for GetTilePosition. When a hash of that layout equals the hash saved under
 * Resources/Dynamic, it loads the saved texture; otherwise it paints a new one pixel by pixel, one
 * tile per frame. Created then receives the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Forge;
using UnityEngine;

namespace GeoEngine
{
    public class TileSet
    {
        /// <summary>
        /// Receives the finished atlas texture, whether it was loaded or built.
        /// </summary>
        public delegate void ChangedStateHandler(Texture tiles);

        /// <summary>
        /// With 256 ids per side and 7 sides, _atlas holds 1792 entries; block ids 0 to 255 keep
        /// each side's range of entries separate.
        /// </summary>
        public const int MAX_TILES_COUNT = 256;
        public const int SIDES_COUNT = 7;

        readonly int _tileSize;
        readonly string _title;
        readonly int _tileMargin;

        /// <summary>
        /// Indexed by block id plus a Side offset; each entry is the UV centre of that block side's
        /// tile in the atlas.
        /// </summary>
        readonly Vector2[] _atlas = new Vector2[MAX_TILES_COUNT * SIDES_COUNT];

        Texture _tiles;

        /// <summary>
        /// Number of tiles per row and per column of the square atlas grid.
        /// </summary>
        int _tilesSqrt = 1;

        /// <summary>
        /// Fraction of the atlas width taken by one tile without its margins, so UV offsets can be
        /// scaled to a single tile.
        /// </summary>
        public float TileSizeRatio { get; private set; } = 1f;

        public TileSet(string title, int tileSize, int tileMargin)
        {
            _title = title;
            _tileSize = tileSize;
            _tileMargin = tileMargin;
        }

        /// <summary>
        /// One distinct source texture and every atlas id that draws it; Hash holds the texture's
        /// instance ID.
        /// </summary>
        private struct TileEntity
        {
            public Texture2D Tile { get; set; }
            public int Hash { get; set; }
            public List<int> Ids { get; set; }
        }

        /// <summary>
        /// Runs across frames, so callers must start it as a coroutine and read the texture from
        /// Created or after that event, not from the return value.
        /// </summary>
        public IEnumerator ComposeTexture(BlockPrototype[] blocks)
        {
            // Block textures are read below, so composing waits until the dynamic resources report
            // that loading is done.
            while (!DynamicResourcesLoader.IsDone)
            {
                yield return new WaitForEndOfFrame();
            }

            // Starts a measurement under a key that TimeMachine.Dump uses again at the end of the
            // method.
            TimeMachine.Start("Texture_" + _title);

            Dictionary<int, TileEntity> tiles;

            // default tile created
            var missingTexture = (Texture2D) Prototypes.MissingTexture;
            // The missing texture is registered before any block with id 0, so the grid always
            // holds at least one tile.
            var instanceID = missingTexture.GetInstanceID();
            tiles = new Dictionary<int, TileEntity>
            {
                {
                    instanceID, new TileEntity
                    {
                        Tile = missingTexture, Hash = instanceID, Ids = new List<int>() {0}
                    }
                }
            };

            for (int itemIndex = 0; itemIndex < blocks.Length; itemIndex++)
            {
                int blockId = blocks[itemIndex].ID;

                // The order here must match sidesMap below: index i of one array pairs with index
                // i of the other.
                Texture[] sides =
                {
                    blocks[itemIndex].MainTexture,
                    blocks[itemIndex].TopSideTexture,
                    blocks[itemIndex].BottomSideTexture,
                    blocks[itemIndex].FrontSideTexture,
                    blocks[itemIndex].BackSideTexture,
                    blocks[itemIndex].LeftSideTexture,
                    blocks[itemIndex].RightSideTexture,
                };

                Side[] sidesMap =
                {
                    Side.Default,
                    Side.Top,
                    Side.Bottom,
                    Side.Front,
                    Side.Back,
                    Side.Left,
                    Side.Right,
                };

                for (int sideIndex = 0; sideIndex < sides.Length; sideIndex++)
                {
                    // A null side adds no tile, so its atlas entry is left as it was.
                    if (sides[sideIndex] != null)
                    {
                        var tileItem = (Texture2D) sides[sideIndex];

                        int textureID = tileItem.GetInstanceID();

                        // Example: block 5's top side maps to 5 + 256 = 261, and its right side to
                        // 5 + 1536 = 1541.
                        int realTileID = blockId + (int) sidesMap[sideIndex];

                        // Several blocks or sides that use the same texture object share one tile;
                        // only their ids are collected.
                        if (!tiles.ContainsKey(textureID))
                        {
                            tiles.Add(textureID, new TileEntity
                            {
                                Tile = tileItem, Hash = textureID, Ids = new List<int> {realTileID}
                            });
                        }
                        else
                        {
                            tiles[textureID].Ids.Add(realTileID);
                        }
                    }
                }
            }

            // Slot i of this list is grid slot i in both the UV loop and the pixel loop below.
            var tileEntities = new List<TileEntity>(tiles.Values);

            // calc sqrt for square filler
            int items = 0;
            int index = 0;
            // Finds the smallest square at least as large as the tile count; for 10 tiles items
            // goes 0, 1, 4, 9, 16, so the grid is 4 by 4.
            while (tiles.Count > items)
            {
                items = index * index;
                index++;
            }
            _tilesSqrt = (int) Math.Sqrt(items);

            // set atlas tile positions
            for (int posIndex = 0; posIndex < tiles.Count; posIndex++)
            {
                // Slots fill row by row; with a 4-wide grid, slot 5 is column 1, row 1.
                int x = posIndex % _tilesSqrt;
                int y = (posIndex - x) / _tilesSqrt;
                float xx = ((float) x / _tilesSqrt) + 0.5f / _tilesSqrt;
                // UV centre of the cell, with rows counted from the top: slot 5 of a 4-wide grid
                // gives (0.375, 0.625). Margins are equal on both sides of a cell, so the centre
                // does not depend on them.
                float yy = ((float) (_tilesSqrt - y) / _tilesSqrt) - 0.5f / _tilesSqrt;

                //for GetTilePosition
                var t = tileEntities[posIndex];
                // Every id that shares this texture gets the same UV centre.
                foreach (int id in t.Ids.ToArray())
                {
                    SetTilePosition(id, new Vector2(xx, yy));
                }
            }

            // The saved hash is 0 when no hash asset exists or its text does not parse.
            int savedHash = GetSavedTileSetHash();
            int computedHash = GetHash(tiles);
            Debug.Log("Hashes: " + savedHash + " - " + computedHash);

            if (savedHash == computedHash)
            {
                _tiles = null; // remove texture from memory
                _tiles = LoadTileSet();
                // Same value as the formula used when building: tile size 16, margin 1 and a
                // 4-wide grid give 1 / (4 * 1.125) = 16 / 72 ≈ 0.222.
                TileSizeRatio = 1f / (_tilesSqrt * (1f + _tileMargin * 2f / _tileSize));
            }

            // Reached when the hashes differ or when the saved texture could not be loaded.
            if (_tiles == null)
            {
                // Each cell is the tile plus a margin on both sides; a 4-wide grid of 16-pixel
                // tiles with 1-pixel margins needs 72 by 72 pixels.
                int textureSize = _tileSize * _tilesSqrt + _tileMargin * _tilesSqrt * 2;
                TileSizeRatio = _tileSize / (float) textureSize;

                var texture = new Texture2D(textureSize, textureSize)
                {
                    filterMode = FilterMode.Trilinear,
                    anisoLevel = 1,
                    name = _title
                };

                if (_tilesSqrt > 0)
                {
                    for (int i = 0; i < tiles.Count; i++)
                    {
                        // position in atlas
                        int x = i % _tilesSqrt;
                        int y = (i - x) / _tilesSqrt;
                        // Start of the tile's interior inside its cell; with tile size 16, margin
                        // 1 and column 2, the cell starts at 36 and the interior at 37.
                        int xr = _tileMargin + x * (_tileSize + _tileMargin * 2);
                        int yr = _tileMargin + y * (_tileSize + _tileMargin * 2);

                        // block texture position
                        int xb = x * (_tileSize + _tileMargin * 2);
                        int yb = y * (_tileSize + _tileMargin * 2);
                        int sizeWM = _tileSize + 2 * _tileMargin;

                        var tile = tileEntities[i].Tile;

                        // Unity textures start at the bottom-left, so destination rows are counted
                        // down from the top to match the UV rows above; source rows are read
                        // top-down the same way.
                        int mlimit = texture.height - 1;
                        int tlimit = tile.height - 1;

                        // copy border
                        for (int fx = 0; fx < sizeWM; fx++)
                        {
                            // Inside the margin this index runs below 0 and past the tile;
                            // GetPixel then returns clamped or repeated pixels depending on the
                            // source's wrap mode, which fills the margin.
                            int srcMoveX = fx - _tileMargin;
                            bool isBorderWidth = fx > _tileMargin && fx < sizeWM - _tileMargin;

                            int destMoveX = xb + fx;
                            for (int fy = 0; fy < sizeWM; fy++)
                            {
                                int destMoveY = mlimit - yb - fy;
                                int srcMoveY = tlimit - (fy - _tileMargin);

                                var color = tile.GetPixel(srcMoveX, srcMoveY);
                                texture.SetPixel(destMoveX, destMoveY, color);

                                // Inner columns jump from row _tileMargin to the bottom margin;
                                // with margin 1 and tile size 16, only rows 0, 1 and 17 are
                                // written here, and the interior loop below fills the rest.
                                if ((fy == _tileMargin) & isBorderWidth)
                                {
                                    fy += _tileSize - 1;
                                }
                            }
                        }

                        // copy tile interior
                        for (int tx = 0; tx < tile.width; tx++)
                        {
                            int destMoveX = xr + tx;
                            int destMoveY = mlimit - yr;

                            for (int ty = 0; ty < tile.height; ty++)
                            {
                                // Source pixels beyond _tileSize in either direction are not
                                // copied, so a larger source is cut to its top-left square.
                                if (tx < _tileSize && ty < _tileSize)
                                {
                                    var color = tile.GetPixel(tx, tlimit - ty);
                                    texture.SetPixel(destMoveX, destMoveY - ty, color);
                                }
                            }
                        }

                        // Yielding after each tile spreads the pixel work over several frames.
                        yield return new WaitForEndOfFrame();
                    }
                }

                // SetPixel changes only the CPU copy; Apply uploads it and rebuilds mipmaps so
                // trilinear filtering has levels to sample.
                texture.Apply(true);
                _tiles = null; // remove texture from memory
                _tiles = texture;
            }

            // Raised on both the loaded and the built path; with no subscribers nothing is called.
            Created?.Invoke(_tiles);
            TimeMachine.Dump("Texture_" + _title);
            yield return null;
        }

        public event ChangedStateHandler Created;

        public void SaveTileSet(int hash, Texture2D texture)
        {
        }

        /// <summary>
        /// Returns null when no texture named after the title exists under Resources/Dynamic, which
        /// makes ComposeTexture build the atlas.
        /// </summary>
        public Texture LoadTileSet()
        {
            return Resources.Load<Texture>("Dynamic/" + _title);
        }

        public int GetSavedTileSetHash()
        {
            var hashTxt = Resources.Load<TextAsset>("Dynamic/" + _title + "_hash");
            if (hashTxt != null)
            {
                // If the text does not parse, TryParse leaves hash at 0, the same value as a
                // missing file.
                int.TryParse(hashTxt.text, out var hash);
                return hash;
            }
            return 0;
        }

        /// <summary>
        /// Combines, for each tile, its id count, the sum of its ids, the sum of its name's
        /// characters and its width and height, then adds the tile count and the margin. Pixel
        /// contents are not part of the value.
        /// </summary>
        private int GetHash(Dictionary<int, TileEntity> tiles)
        {
            int hash = 0;
            foreach (var (_, tile) in tiles)
            {
                // Shifts bind tighter than + and +, tighter than ^, so the two left terms are
                // added before the width and height terms are XORed in.
                hash += (tile.Ids.Count ^ tile.Ids.Sum(x => x) << 1) + (tile.Tile.name.Sum(x => x) << 2) ^
                        (tile.Tile.width << 4) ^ (tile.Tile.height << 8);
                // Keeps the running sum below 2^30 - 1 after each tile.
                hash = hash % (1073741823);
            }

            hash += tiles.Count;
            hash += _tileMargin * 100 + _tileMargin;

            return hash;
        }

        /// <summary>
        /// Each side adds a multiple of MAX_TILES_COUNT to a block id to give its atlas index.
        /// </summary>
        public enum Side
        {
            Default = 0,
            Top = MAX_TILES_COUNT * 1,
            Bottom = MAX_TILES_COUNT * 2,
            Front = MAX_TILES_COUNT * 3,
            Back = MAX_TILES_COUNT * 4,
            Left = MAX_TILES_COUNT * 5,
            Right = MAX_TILES_COUNT * 6,
        }

        /// <summary>
        /// Returns the default (0, 0) for any index ComposeTexture has not set.
        /// </summary>
        public Vector2 GetTilePosition(int id, Side side)
        {
            id += (int) side;
            return _atlas[id];
        }

        public void SetTilePosition(int id, Side side, Vector2 pos)
        {
            id += (int) side;
            // Wraps the combined index into the 1792 entries of _atlas.
            id %= _atlas.Length;
            _atlas[id] = pos;
        }

        /// <summary>
        /// Takes an id that already includes its side offset, as ComposeTexture passes it.
        /// </summary>
        public void SetTilePosition(int id, Vector2 pos)
        {
            id %= _atlas.Length;
            _atlas[id] = pos;
        }
    }
}
