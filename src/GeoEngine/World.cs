/*
 * Generates and maintains a chunked voxel world as a Unity component. Setup chains four
 * coroutines: one builds a padded height map, one queues the chunk offsets that need meshes, one
 * stamps tree structures into per-column lists, and the last drains the queue chunk by chunk
 * within a per-frame time budget. Blocks come on demand from GenerateBlock, which prefers
 * user-placed blocks, then structure blocks, then terrain read from the height map, so the height
 * map and structure array must exist before any chunk is built. Edits go through SetBlock, which
 * records them in UserBlocks and re-queues the touched chunk and its neighbours, and Update drains
 * that queue once generation is done. SerializeData and DeserializeData round-trip the settings
 * and user blocks, and deserializing ends in Setup so the world regenerates with the edits
 * applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using GeoEngine.Serializing;
using GeoEngine.Structures;
using UnityEngine;
using UnityStandardAssets.Water;
using GeoEngine.LOD;
using Debug = UnityEngine.Debug;

namespace GeoEngine
{
    // ReSharper disable 7 times FieldCanBeMadeReadOnly.Global
    public class World : MonoBehaviour
    {
        /// <summary>
        /// Sizes the Shapes array. A block's Shape byte is used directly as an index into it, for
        /// example in SetBlock's OnStack lookup.
        /// </summary>
        public const int MAX_SHAPES_COUNT = 16;
        /// <summary>
        /// Cloned once per visible chunk in UpdateChunk, placed at the chunk offset times 16. The
        /// clone's Chunk component is fetched and used without a check, so the prefab must carry
        /// one.
        /// </summary>
        public GameObject _chunkPrefab;
        /// <summary>
        /// Handed to the Water component that Start attaches to each water layer object.
        /// </summary>
        public Material _dynamicSkyMaterial;

        /// <summary>
        /// A block's Rotation byte is an index into this table: SetBlock stores Array.IndexOf of
        /// the rotor, and RotateBlock steps the index modulo 12. The x values 0, 3 and 2 and the y
        /// steps 0 to 3 are the same pairs that GetBlockRotor produces.
        /// </summary>
        public static readonly Offset3[] BlockRotations = new Offset3[]
        {
            new Offset3( 0, 0, 0 ),
            new Offset3( 0, 1, 0 ),
            new Offset3( 0, 2, 0 ),
            new Offset3( 0, 3, 0 ),
            new Offset3( 3, 0, 0 ),
            new Offset3( 3, 1, 0 ),
            new Offset3( 3, 2, 0 ),
            new Offset3( 3, 3, 0 ),
            new Offset3( 2, 0, 0 ),
            new Offset3( 2, 1, 0 ),
            new Offset3( 2, 2, 0 ),
            new Offset3( 2, 3, 0 )
        };

        /// <summary>
        /// Width in chunks. It is written through the Width property so that the dictionaries are
        /// rebuilt when it changes.
        /// </summary>
        private int _width;

        public const int CHUNK_SIZE = 16;
        /// <summary>
        /// GetChunkOffset shifts by this instead of dividing, so it must stay the base-2 log of
        /// CHUNK_SIZE (2^4 = 16).
        /// </summary>
        public const int CHUNK_SIZE_BITS = 4;
        /// <summary>
        /// FillChunksQueue tests chunk layers y = 0 to 5 for terrain, which covers blocks 0 to 95.
        /// </summary>
        public const int MAX_TERRAIN_HEIGHT = 6;
        /// <summary>
        /// Bias used by EncodeChunkOffset: chunk coordinates -64 to 63 map onto the 0 to 127 range
        /// of each packed axis.
        /// </summary>
        public const int MAX_CHUNKS_HEIGHT = 64;
        public const int MAX_BLOCK_HEIGHT = 96;

        /// <summary>
        /// Incremented on every GenerateBlock call. It is only read by the debug overlay.
        /// </summary>
        private int BlocksCounter;
        /// <summary>
        /// Per-frame budgets in milliseconds. GenerationRoutine yields once a slice of chunk work
        /// passes 50, and the height map, queue, structure and preview coroutines yield after 100.
        /// </summary>
        public const int MaxGenerationFrameTime = 50;
        public const int MaxNonGenerationFrameTime = 100;

        /// <summary>
        /// Denominator of Progress. PushChunksQueue resets it to the current queue length, so after
        /// FillChunksQueue it holds the total count. It starts at 1 so Progress has a nonzero
        /// divisor before anything is queued. UpdateChunkDelayed leaves it unchanged.
        /// </summary>
        private int ChunksQueueSize = 1;
        /// <summary>
        /// Seconds since Setup stored StartedTime. Update refreshes it every frame.
        /// </summary>
        private float Timer;
        private float StartedTime;
        private Texture2D WorldPreview;
        // ReSharper disable once SuggestBaseTypeForParameter

        public FastOffsetDictionary<ShortOffset3, ChunkNode> Chunks;
        /// <summary>
        /// FIFO of chunk offsets waiting for UpdateChunk. Both enqueue paths check Contains first,
        /// so an offset appears at most once. Contains scans the whole queue.
        /// </summary>
        private readonly Queue<ShortOffset3> _chunksQueue = new Queue<ShortOffset3>();
        /// <summary>
        /// Edits keyed by global block position. GenerateBlock returns these ahead of all terrain
        /// and structures, and they are the only block data SerializeData writes.
        /// </summary>
        public FastOffsetDictionary<ShortOffset3, Block> UserBlocks;

        // ReSharper disable InconsistentNaming
        public bool IsStarted { get; private set; }
        /// <summary>
        /// False while GenerationRoutine runs and true once the initial queue is empty. SetBlock
        /// changes loaded chunks only when this is true, and Update only starts UpdateWorldRoutine
        /// when it is true.
        /// </summary>
        public bool IsGenerated { get; private set; }
        /// <summary>
        /// Keeps Update from starting a second UpdateWorldRoutine while one is still draining the
        /// queue.
        /// </summary>
        public bool IsUpdating { get; private set; }
        public WorldEditor Editor { get; private set; }
        public LODManager LOD { get; private set; }
        public StaticLight Lighting { get; private set; }

        /// <summary>
        /// Chosen in Setup from SurfaceType 0, 1 or 2. For any other value it stays as it was, and
        /// FillChunksQueue skips its tree pass when it is null.
        /// </summary>
        private WorldStruct _treeStruct;
        /// <summary>
        /// Shape index given to generated non-air terrain. It is 0, the cube slot, when
        /// IsCubicLandscape is set, and 15, the PolyShape slot, otherwise.
        /// </summary>
        private byte _landscapeShape;
        /// <summary>
        /// Together with LastRotor, this remembers the block RotateBlock last touched and the table
        /// index it gave. Rotating the same block again steps forward, while a different block
        /// starts from the last rotation.
        /// </summary>
        private Offset3 LastBlock;
        private byte LastRotor;

        /// <summary>
        /// One vertical column list per x,z of the padded block area, indexed with the
        /// AirBlockHalfWidth shift. It starts as 0 by 0, so GenerateBlock's bounds check skips the
        /// structure lookup until FillStructureBlocks fills it.
        /// </summary>
        private StructureBlocksChunk[,] _structureBlocks = new StructureBlocksChunk[0, 0];
        /// <summary>
        /// Square of side 16 * Width + 2. Cell [x + AirBlockHalfWidth, z + AirBlockHalfWidth] holds
        /// world column x,z. The extra cell on each side lets IsAirChunk read one column beyond
        /// border chunks.
        /// </summary>
        private float[,] _heightMap   = new float[0, 0];

        /// <summary>
        /// Sparse vertical column of structure block IDs indexed by y, where -1 means no structure
        /// block at that height.
        /// </summary>
        private class StructureBlocksChunk
        {
            public List<int> Blocks;

            public StructureBlocksChunk()
            {
                Blocks = new List<int>();
            }
            /// <summary>
            /// Overwrites an existing index, or grows the list and pads any gap with -1. Example:
            /// on an empty list, Add(3, 7) appends -1, -1, -1 and then 7. A later Add(1, 5)
            /// replaces index 1 in place.
            /// </summary>
            public void Add(int y, int block)
            {
                if (y >= 0 && y < Blocks.Count)
                {
                    Blocks[y] = block;
                    return;
                }
                for (var i = Blocks.Count; i < y; i++) Blocks.Add(-1);
                Blocks.Add(block);
            }
            /// <summary>
            /// Any y outside the list gives -1, so GenerateBlock reads heights above the tallest
            /// stamped block as "no structure".
            /// </summary>
            public int Get(int y)
            {
                if(y >= 0 && y < Blocks.Count) return Blocks[y];
                return -1;
            }
        }

        /// <summary>
        /// Indexed by Block.Shape. Its 16 slots are filled in the constructor.
        /// </summary>
        public IShape[] Shapes { get; private set; }

        [HideInInspector]
        public Material SolidBodyMaterial { get; set; }

        [HideInInspector]
        public Material TransparentBodyMaterial { get; set; }

        [HideInInspector]
        public Material GlowingBodyMaterial { get; set; }

        [HideInInspector]
        public Material WaterBodyMaterial { get; set; }

        [HideInInspector]
        public Material GrassBodyMaterial { get; set; }

        /// <summary>
        /// Read only in Setup, where it picks _landscapeShape. Changing it later has no effect
        /// until the next Setup.
        /// </summary>
        [HideInInspector]
        public bool IsCubicLandscape { get; set; }

        [HideInInspector]
        public bool GenerateCaves { get; set; }

        /// <summary>
        /// Only saved and restored by SerializeData and DeserializeData.
        /// </summary>
        [HideInInspector]
        public int LandscapeType { get; set; }

        /// <summary>
        /// Selects the tree structure in Setup and the top-block and water IDs in GenerateBlock.
        /// Values 0, 1 and 2 are handled.
        /// </summary>
        [HideInInspector]
        public int SurfaceType { get; set; }

        [HideInInspector]
        public int Width
        {
            get => _width;
            // Changing the value builds both dictionaries new and empty from the width (Width 16
            // gives Offset3 values 32, 128, 32 for chunks and 256, 1024, 256 for user blocks).
            // Setting the current value keeps their contents.
            set
            {
                var changed = _width != value;
                _width = value;
                if (changed)
                {
                    Chunks = new FastOffsetDictionary<ShortOffset3, ChunkNode>(new Offset3(Width * 2, 128, Width * 2));
                    UserBlocks = new FastOffsetDictionary<ShortOffset3, Block>(new Offset3(BlockWidth, 1024, BlockWidth));
                }
            }
        }

        /// <summary>
        /// Fraction of the queue already processed. Example: with 300 queued and 75 left, the
        /// result is 1 - 0.25 = 0.75.
        /// </summary>
        public float Progress => 1-(float)_chunksQueue.Count / ChunksQueueSize;
        public int BlockWidth => Width * CHUNK_SIZE;
        public int BlockHalfWidth => BlockWidth / 2;
        /// <summary>
        /// Block width plus one padding column on each side. For Width 16 it is 258, and
        /// AirBlockHalfWidth is 129, so world x = -128 maps to height-map index 1.
        /// </summary>
        public int AirBlockWidth => BlockWidth + 2;
        public int AirBlockHalfWidth => AirBlockWidth / 2;
        public string StateText { get; private set; }
        // ReSharper restore InconsistentNaming
        [HideInInspector]
        public bool GenerateWater { get; set; } = true;

        [HideInInspector]
        public bool GenerateTrees { get; set; } = true;

        public Dictionary<BlockLayer, LayerRenderer> Layers { get; private set; }

        /// <summary>
        /// Setting Width here builds the Chunks and UserBlocks dictionaries before anything can use
        /// them.
        /// </summary>
        public World()
        {
            MemoryPage.Start();
            Width = 16;
            Editor = new WorldEditor(this);
            LOD = new LODManager(this);
            Lighting = new StaticLight(this);

            var defaultShape = new GeoEngine.Shapes.CubeShape();

            Shapes = new IShape[MAX_SHAPES_COUNT];
            // Fill makes every slot share the cube instance first, so slots 13 and 14, which are
            // not assigned below, fall back to the cube shape.
            Shapes.Fill(defaultShape);

            Shapes[0] = defaultShape;
            Shapes[1] = new GeoEngine.Shapes.HalfShape();
            Shapes[2] = new GeoEngine.Shapes.FourthShape();
            Shapes[3] = new GeoEngine.Shapes.PlateShape();
            Shapes[4] = new GeoEngine.Shapes.SlopingShape();
            Shapes[5] = new GeoEngine.Shapes.SlopingCornerShape();
            Shapes[6] = new GeoEngine.Shapes.StepsShape();
            Shapes[7] = new GeoEngine.Shapes.StepsCornerShape();
            Shapes[8] = new GeoEngine.Shapes.ColumnShape();
            Shapes[9] = new GeoEngine.Shapes.ThreeQuartersShape();
            Shapes[10] = new GeoEngine.Shapes.RampLowerShape();
            Shapes[11] = new GeoEngine.Shapes.RampUpperShape();
            Shapes[12] = new GeoEngine.Shapes.RollShape();

            Shapes[15] = new GeoEngine.Shapes.PolyShape();
        }

        /// <summary>
        /// Loads the body materials from Resources and registers one LayerRenderer per BlockLayer.
        /// Dictionary.Add throws if two renderers share a layer.
        /// </summary>
        private void Start()
        {
            SolidBodyMaterial      = Resources.Load<Material>(name : "SolidBody");
            TransparentBodyMaterial= Resources.Load<Material>(name : "TransparentBody");
            GlowingBodyMaterial    = Resources.Load<Material>(name : "GlowingBody");
            WaterBodyMaterial      = Resources.Load<Material>(name : "WaterProDaytime");
            GrassBodyMaterial      = Resources.Load<Material>(name : "GrassBody");

            var renderers = new[]
            {
                new LayerRenderer(BlockLayer.Solid,       SolidBodyMaterial, order: 0),
                new LayerRenderer(BlockLayer.Transparent, TransparentBodyMaterial, order : 0),
                new LayerRenderer(BlockLayer.Glowing,     GlowingBodyMaterial).OnBake((x, y, z, world, chunk, data, block) =>
                {
                    // The bake callback receives chunk-local coordinates. It converts them to
                    // global block coordinates before registering the glowing block's light by ID.
                    var offset = GetGlobalBlockOffset(chunk.Data.Offset, new Offset3(x, y, z));
                    Lighting.ProcessLight(offset, block.ID);
                }),
                new LayerRenderer(BlockLayer.Grass,       GrassBodyMaterial, order : 4),
                new LayerRenderer(BlockLayer.Water,       WaterBodyMaterial, order : 4).OnCreate(go =>
                {
                    // Each water layer object gets a Simple-mode Water component with no
                    // reflection or refraction layers and a 128 texture size.
                    var water             = go.AddComponent<Water>();
                    water.waterMode       = Water.WaterMode.Simple;
                    water.reflectLayers   = 0;
                    water.refractLayers   = 0;
                    water.textureSize     = 128;
                    water.clipPlaneOffset = 0.07f;
                    water.Sky             = _dynamicSkyMaterial;
                })

            };

            Layers = new Dictionary<BlockLayer, LayerRenderer>();

            foreach (var renderer in renderers)
            {
                Layers.Add(renderer.BlockLayer, renderer);
            }

            // Runs after the materials are loaded, because ApplyTileSet writes the tile texture
            // into them.
            Refresh();
        }

        /// <summary>
        /// If the packed tiles are not built yet, ApplyTileSet is subscribed to the tile set's
        /// Created event. Otherwise it is applied at once. Start, Setup and GetPreviewMap all call
        /// this.
        /// </summary>
        private void Refresh()
        {
            if (TexturePacker.Tiles == null)
            {
                TexturePacker.MainTileSet.Created += ApplyTileSet;
            }

            else ApplyTileSet(TexturePacker.Tiles);
        }

        private void Update()
        {
            // Chunks queued by edits after generation are drained by UpdateWorldRoutine, one chunk
            // per frame, started from here.
            Timer = Time.realtimeSinceStartup - StartedTime;

            if (_chunksQueue.Count > 0 && IsGenerated && !IsUpdating)
            {
                StartCoroutine(UpdateWorldRoutine());
            }
        }

        /// <summary>
        /// Debug overlays shown while Left Shift is held: V shows the tile texture, C the queue and
        /// count readout, X the world preview, Z memory use and B the user-block trace.
        /// </summary>
        private void OnGUI()
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                if(Input.GetKey(KeyCode.V) && TexturePacker.Tiles != null)
                {
                    GUI.DrawTexture(new Rect(0,0,400,400), TexturePacker.Tiles);
                }
                if (Input.GetKey(KeyCode.C))
                {
                    GUI.Label(new Rect(10, 200, 200, 200), $"Queue: {_chunksQueue.Count}/{ChunksQueueSize}\nChunks: {Chunks.Count}\nBlocks: {BlocksCounter}\nUser blocks: {UserBlocks.Count}\nUpdating: {IsUpdating}\nTimer: {Timer}\n");
                }
                if (Input.GetKey(KeyCode.X) && WorldPreview != null)
                {
                    GUI.DrawTexture(new Rect(0, 0, 400, 400), WorldPreview);
                }

                if (Input.GetKey(KeyCode.Z))
                {
                    // GetTotalMemory(true) forces a collection on every GUI call before measuring.
                    // The byte count is divided by 1048576 to give megabytes.
                    GUI.Box(new Rect(5f, 5f, 300, 30), $"RAM usage: {(float)GC.GetTotalMemory(true) / 1048576} MB");
                }

                if (!Input.GetKey(KeyCode.B) || UserBlocks == null) return;
                GUI.DrawTexture(new Rect(Screen.width/2 - (400/2), Screen.height/2 - (400/2), 400, 400), UserBlocks.TraceTexture());
            }
        }
        /// <summary>
        /// Sets the packed tile texture on the solid, transparent, glowing and grass materials. The
        /// water material keeps its own texture.
        /// </summary>
        private void ApplyTileSet(Texture tiles)
        {
            SolidBodyMaterial.mainTexture = TexturePacker.Tiles;
            TransparentBodyMaterial.mainTexture = TexturePacker.Tiles;
            GlowingBodyMaterial.mainTexture = TexturePacker.Tiles;
            GrassBodyMaterial.mainTexture = TexturePacker.Tiles;
        }

        /// <summary>
        /// Starts generation once. IsStarted is set here and is not cleared by Kill, so later calls
        /// only log a message.
        /// </summary>
        public void Setup(int seed)
        {
            if (!IsStarted)
            {
				// Generator must be initialised with the seed before the height map, tree list or
				// preview read from it.
				Generator.Init(seed, this);

                StartedTime = Time.realtimeSinceStartup;

				Refresh();

                _landscapeShape = IsCubicLandscape?(byte)0:(byte)15;
                
                if (SurfaceType == 0)
                {
                    _treeStruct = WorldStructs.Tree;
                }
                if (SurfaceType == 1)
                {
                    _treeStruct = WorldStructs.Cactus;
                }
                if (SurfaceType == 2)
                {
                    _treeStruct = WorldStructs.PineTree;
                }

                // Cancels any running preview or generation coroutine before the new chain begins.
                StopAllCoroutines();
                // Each stage starts the next from its completion callback, and the order matters.
                // IsAirChunk in FillChunksQueue reads the height map. FillChunksQueue and
                // FillStructureBlocks read Generator.Trees. GenerationRoutine reaches both arrays
                // through GenerateBlock.
                StartCoroutine(GenerateHeightMap(() =>
                {
                    StartCoroutine(FillChunksQueue(() =>
                    {
                        StartCoroutine(FillStructureBlocks(()=>
                        {
                            StartCoroutine(GenerationRoutine(() =>
                            {
                                StateText = "";
                            }));
                        }));
                    }));
                }));
                WorldPreview = null;
                // Built right after the chain is started, so it does not wait for the coroutines
                // to finish.
                WorldPreview = Generator.CreateWorldPreview();
                IsStarted = true;
                Debug.Log("Seed: " + Generator.Seed);
            }
            else
            {
                Debug.Log("World is already started!");
            }
        }

        /// <summary>
        /// Tears the world down: stops coroutines, empties the queue, user blocks and structure
        /// columns, nulls the height map and destroys every chunk body. GenerateHeightMap has to
        /// run again before GenerateBlock or IsAirChunk can be used. The forced collect,
        /// wait-for-finalizers, collect sequence reclaims the released arrays right away.
        /// </summary>
        public void Kill()
        {
            StopAllCoroutines();
            _chunksQueue.Clear();
            UserBlocks.Clear();
            FlushStructureBlocks();
            _heightMap = null;
            foreach (var chunk in Chunks.GetData())
            {
                chunk.Value.Body.Kill();
            }
            Chunks.Clear();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Groups user blocks by chunk and writes, for each chunk, its encoded offset, a '|', each
        /// block followed by ';', and another '|'. Example: two chunks A and B give
        /// "A|b1;b2;|B|b3;|". DeserializeData splits this into A, "b1;b2;", B, "b3;" and a trailing
        /// empty part.
        /// </summary>
        public void SerializeData(KeySet keySet)
        {
            var builder = new StringBuilder();
            var chunkBlocks = new Dictionary<Offset3, List<UserBlock>>();

            foreach (var pair in UserBlocks.GetData())
            {
                var position = pair.Key;
                var block = pair.Value;
                var chunkOffset = (Offset3)GetChunkOffset(position);
                if (!chunkBlocks.ContainsKey(chunkOffset))
                {
                    chunkBlocks.Add(chunkOffset, new List<UserBlock>());
                }
                chunkBlocks[chunkOffset].Add(new UserBlock { Position = position, Block = block });
            }

            foreach (var pair in chunkBlocks)
            {
                builder.Append(EncodeChunkOffset(pair.Key));
                builder.Append('|');
                foreach (var userBlock in pair.Value)
                {
                    builder.Append(userBlock.ToString());
                    builder.Append(';');
                }
                builder.Append('|');
            }
            chunkBlocks.Clear();
            var worldData = builder.ToString();

            // DeserializeData reads these same key names back.
            keySet.SetInt("WorldSeed", Generator.Seed);
            keySet.SetInt("WorldWidth", Width);
            keySet.SetInt("WorldLandscapeType", LandscapeType);
            keySet.SetInt("WorldSurfaceType", SurfaceType);
            keySet.SetBool("WorldCubicFlag", IsCubicLandscape);
            keySet.SetBool("GenerateWaterFlag", GenerateWater);
            keySet.SetBool("GenerateTreesFlag", GenerateTrees);
            keySet.SetBool("GenerateCavesFlag", GenerateCaves);
            keySet.Set("WorldData", worldData);
        }

        public void DeserializeData(KeySet keySet)
        {
            var seed = keySet.GetInt("WorldSeed", 0);
            // Width is restored first. The property rebuilds UserBlocks when the width differs,
            // which would discard any blocks added before it.
            Width = keySet.GetInt("WorldWidth", Width);
            LandscapeType = keySet.GetInt("WorldLandscapeType", LandscapeType);
            SurfaceType = keySet.GetInt("WorldSurfaceType", SurfaceType);
            IsCubicLandscape = keySet.GetBool("WorldCubicFlag", IsCubicLandscape);
            GenerateWater = keySet.GetBool("GenerateWaterFlag", GenerateWater);
            GenerateTrees = keySet.GetBool("GenerateTreesFlag", GenerateTrees);
            GenerateCaves = keySet.GetBool("GenerateCavesFlag", GenerateCaves);

            var parts = keySet.Get("WorldData", "").Split('|');
            // Parts are read in pairs of chunk code and block list. The trailing empty part from
            // the final '|' has no partner and is skipped by the i + 1 check.
            for (var i = 0; i < parts.Length; i += 2)
            {
                if (i + 1 >= parts.Length) continue;

                // int.Parse throws FormatException if a chunk code is not numeric.
                var chunkOffset = (ShortOffset3)DecodeChunkOffset(int.Parse(parts[i]));
                foreach (var entry in parts[i + 1].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Each entry is parsed with its decoded chunk offset passed alongside it.
                    var userBlock = UserBlock.Parse(entry, chunkOffset);
                    var pos = new ShortOffset3(userBlock.Position.x, userBlock.Position.y, userBlock.Position.z);
                    // If a position appears twice, the later entry wins.
                    if (!UserBlocks.ContainsKey(pos))
                    {
                        UserBlocks.Add(pos, userBlock.Block);
                    }
                    else
                    {
                        UserBlocks[pos] = userBlock.Block;
                    }
                }
            }

            Debug.Log($"UserBlocks.Count: {UserBlocks.Count}; UserBlocks.IndexCount: {UserBlocks.IndexCount}");
            // Regenerates the world with the restored blocks, and FillChunksQueue queues their
            // chunks. If the world is already started, Setup only logs, and the blocks are loaded
            // without a regeneration.
            Setup(seed);
        }

        /// <summary>
        /// Adds 64 to each axis, clamps to 0 to 127, and packs the three values with radix 128
        /// each. Example: chunk (-3, 2, 5) becomes (61, 66, 69). A chunk coordinate outside -64 to
        /// 63 is clamped and so decodes to a different chunk.
        /// </summary>
        private int EncodeChunkOffset(Offset3 offset)
        {
            var x = Mathf.Clamp(offset.x + MAX_CHUNKS_HEIGHT, 0, 127);
            var y = Mathf.Clamp(offset.y + MAX_CHUNKS_HEIGHT, 0, 127);
            var z = Mathf.Clamp(offset.z + MAX_CHUNKS_HEIGHT, 0, 127);
            return Data.Encode(new[] { x, y, z }, new[] { 128, 128, 128 });
        }

        private Offset3 DecodeChunkOffset(int encoded)
        {
            // Reverses EncodeChunkOffset by unpacking with the same radices and removing the 64
            // bias from each axis.
            var values = Data.Decode(encoded, new[] { 128, 128, 128 });
            return new Offset3(values[0] - MAX_CHUNKS_HEIGHT, values[1] - MAX_CHUNKS_HEIGHT, values[2] - MAX_CHUNKS_HEIGHT);
        }

        /// <summary>
        /// Initialises Generator with the given seed and rebuilds _heightMap, the same field world
        /// generation reads, then renders the preview. Calling it replaces the current height map.
        /// </summary>
        public void GetPreviewMap(int size, int seed, Action<Texture2D> onDone)
        {
            Refresh();
            Generator.Init(seed, this);
            StartCoroutine(GenerateHeightMap(() =>
            {
                StartCoroutine(CreatePreviewMap(size, onDone));
            }));
        }
        private IEnumerator CreatePreviewMap(int size, Action<Texture2D> onDone)
        {
            var timer = Stopwatch.StartNew();
            
            // Size is capped at the height-map side, and scaleRate uses integer division. Example:
            // a 258 map with size 128 gives scaleRate 2, so pixel 10 reads cell 20 and the last
            // pixel reads cell 254.
            size = Math.Min(_heightMap.GetLength(0), size);

            var scaleRate = _heightMap.GetLength(0) / size;
            // ReSharper disable once InconsistentNaming
            var HMap = new Texture2D(size, size)
            {
                filterMode = FilterMode.Point
            };

            // Colour per block ID for the preview. Only IDs 1, 4 and 52 get their own colours, and
            // the rest draw gray.
            var blocks = new Color[255];
            blocks.Fill(Color.gray);

            blocks[1] = Color.green;
            blocks[4] = Color.yellow;
            blocks[52] = Color.white;

            for (var x = 0; x < HMap.width; x++)
            {
                for (var y = 0; y < HMap.height; y++)
                {
                    var xx = x * scaleRate;
                    var yy = y * scaleRate;
                    
                    var sample = 0f;
                    // Neighbour cell one step in +x and -y, used only to shade the slope. When it
                    // falls outside the map, sample stays 0.
                    var sx = xx + 1; // Sample X
                    var sy = yy - 1; // Sample Y

                    if (sx >= 0 && sy >= 0 && sx < _heightMap.GetLength(0) && sy < _heightMap.GetLength(1))
                    {
                        sample = _heightMap[sx, sy];
                    }

                    if (xx >= 0 && yy >= 0 && xx < _heightMap.GetLength(0) && yy < _heightMap.GetLength(1))
                    {
                        var value = _heightMap[xx, yy];

                        var height = Generator.GetHeight(value);
                        
                        // At y equal to the surface height, GenerateBlock returns the top block
                        // (difference 0), unless a user block, a structure block or a cave
                        // occupies that cell.
                        var block = GenerateBlock(xx, height, yy, value);

                        var color = height < Generator.SeaLevel && GenerateWater ? Color.blue : blocks[block.ID];

                        Color.RGBToHSV(color, out var H, out var S, out var _);
                        // Lightness is 0.5 plus 16 times the height difference. Example: sample -
                        // value = 0.01 gives 0.66, flat ground gives 0.5, and differences beyond
                        // about ±0.031 saturate to 1 or 0.
                        var L = Mathf.Clamp01((sample - value) * 32 / 2 + 0.5f);
                        color = Color.HSVToRGB(H, S, L);

                        HMap.SetPixel(x, y, color);
                    }
                }

                // The budget is checked once per pixel column, so a yield happens only after a
                // whole column is drawn.
                if (timer.Elapsed.TotalMilliseconds <= MaxNonGenerationFrameTime) continue;
                
                yield return new WaitForEndOfFrame();
                timer.Restart();
            }
            // Apply uploads the pixel writes to the texture before it is handed to the callback.
            HMap.Apply();
            onDone?.Invoke(HMap);
            yield return null;
        }
        private IEnumerator GenerateHeightMap(Action onDone)
        {
            StateText = "Генерация карты высот";
            var timer = Stopwatch.StartNew();
            // Same as AirBlockWidth. Index i holds world coordinate i - AirBlockHalfWidth, so for
            // Width 16 index 0 is world -129 and index 257 is world 128.
            var size = CHUNK_SIZE * Width + 2;
            _heightMap = new float[size, size];

            for (var x = 0; x < size; x++)
            {
                for (var y = 0; y < size; y++)
                {
                    _heightMap[x, y] = Generator.GenerateHeight(x - AirBlockHalfWidth, y - AirBlockHalfWidth);
                }
                if (timer.Elapsed.TotalMilliseconds <= MaxNonGenerationFrameTime) continue;
                yield return new WaitForEndOfFrame();
                timer.Restart();
            }
            // The next stage starts inside this call, in the same frame the last row finishes.
            onDone();
            yield return null;
        }
        /// <summary>
        /// Queues chunks in three passes. First come terrain chunks in layers 0 to 5 that the
        /// height-map test accepts. Then come chunks holding user blocks, plus face neighbours of
        /// blocks on a chunk border. Last come chunks around sampled points of each tree's bounds.
        /// </summary>
        private IEnumerator FillChunksQueue(Action onDone)
        {
            StateText = "Построение очереди визуализации";
            var timer = Stopwatch.StartNew();

            // Half width in chunks. For Width 16 it is 8, so x and z run from -8 to 7, the same
            // range IsValidChunkOffset accepts.
            var HW = Width / 2;

            // for world generation
            for(var x = -HW; x < HW; x++)
            {
                for (var z = -HW; z < HW; z++)
                {
                    for (var y = 0; y < MAX_TERRAIN_HEIGHT; y++)
                    {
                        var pos = new ShortOffset3(x, y, z);
                        if (IsAirChunk(pos)) PushChunksQueue(pos);
                        if (timer.Elapsed.TotalMilliseconds <= MaxNonGenerationFrameTime) continue;
                        yield return new WaitForEndOfFrame();
                        timer.Restart();
                    }
                }
            }

            var UBlocks = UserBlocks.GetData();

            Debug.Log($"UBlocks.Count: " +
                $"{UBlocks.Count} vs " +
                $"{UserBlocks.GetData().Values.Count} vs " +
                $"{UserBlocks.GetData().Count} vs " +
                $"{UserBlocks.Count} vs " +
                $"{UserBlocks.IndexCount}");

            // Takes a snapshot of the keys, so changes to UserBlocks while the coroutine is
            // suspended do not affect this loop.
            var localKeys = UBlocks.Keys.ToArray();
            foreach (var element in localKeys)
            {
                var chunkPos = GetChunkOffset(element.x, element.y, element.z);
                var localPos = GetLocalBlockOffset(element.x, element.y, element.z);

                PushChunksQueue(chunkPos);

                var min = 0;
                var max = CHUNK_SIZE-1;

                // A block on a chunk face also shows in the neighbouring chunk's mesh, so that
                // neighbour is queued. Only the six face neighbours are queued here.
                if (localPos.x == min) PushChunksQueue(new ShortOffset3(chunkPos.x - 1, chunkPos.y, chunkPos.z));
                if (localPos.x == max) PushChunksQueue(new ShortOffset3(chunkPos.x + 1, chunkPos.y, chunkPos.z));

                if (localPos.y == min) PushChunksQueue(new ShortOffset3(chunkPos.x, chunkPos.y - 1, chunkPos.z));
                if (localPos.y == max) PushChunksQueue(new ShortOffset3(chunkPos.x, chunkPos.y + 1, chunkPos.z));

                if (localPos.z == min) PushChunksQueue(new ShortOffset3(chunkPos.x, chunkPos.y, chunkPos.z - 1));
                if (localPos.z == max) PushChunksQueue(new ShortOffset3(chunkPos.x, chunkPos.y, chunkPos.z + 1));

                if (timer.Elapsed.TotalMilliseconds <= MaxNonGenerationFrameTime) continue;
                yield return new WaitForEndOfFrame();
                timer.Restart();
            }

            if (_treeStruct != null)
            {
                for (var i = 0; i < Generator.Trees.Count; i++)
                {
                    var treePos = Generator.Trees[i];

                    // The bounds reach one block past the structure radius and height. Twelve
                    // points are sampled: the four corners at the base minus one, at half height
                    // and at full height.
                    var rad = _treeStruct.Radius + 1;
                    var size = _treeStruct.SizeY + 1;

                    var poses = new[]
                    {
                        new Offset3(treePos.x + rad, treePos.y + size, treePos.z + rad),
                        new Offset3(treePos.x - rad, treePos.y + size, treePos.z + rad),
                        new Offset3(treePos.x + rad, treePos.y + size, treePos.z - rad),
                        new Offset3(treePos.x - rad, treePos.y + size, treePos.z - rad),

                        new Offset3(treePos.x + rad, treePos.y + size / 2, treePos.z + rad),
                        new Offset3(treePos.x - rad, treePos.y + size / 2, treePos.z + rad),
                        new Offset3(treePos.x + rad, treePos.y + size / 2, treePos.z - rad),
                        new Offset3(treePos.x - rad, treePos.y + size / 2, treePos.z - rad),

                        new Offset3(treePos.x + rad, treePos.y - 1, treePos.z + rad),
                        new Offset3(treePos.x - rad, treePos.y - 1, treePos.z + rad),
                        new Offset3(treePos.x + rad, treePos.y - 1, treePos.z - rad),
                        new Offset3(treePos.x - rad, treePos.y - 1, treePos.z - rad),
                        // Calculating ranges for each chunk is pretty expensive for
                        // performance, so instead all positions are used to consider loading. 
                    };

                    foreach (var pos in poses)
                    {
                        // Only the column is checked here. PushChunksQueue then rejects any chunk
                        // offset outside the world.
                        if (IsValidBlock(pos.x, pos.z))
                        {
                            var offset = GetChunkOffset(pos.x, pos.y, pos.z);
                            PushChunksQueue(offset);
                        }
                    }

                    if (timer.Elapsed.TotalMilliseconds <= MaxNonGenerationFrameTime) continue;
                    yield return new WaitForEndOfFrame();
                    timer.Restart();
                }
            }
            onDone();
            yield return null;
        }

        private void PushChunksQueue(ShortOffset3 ChunkOffset)
        {
            // Skips offsets already queued or outside the world. Nothing dequeues while
            // FillChunksQueue runs, so the count written here ends up as the total that Progress
            // counts down from.
            if (_chunksQueue.Contains(ChunkOffset) || !IsValidChunkOffset(ChunkOffset)) return;
            _chunksQueue.Enqueue(ChunkOffset);
            ChunksQueueSize = _chunksQueue.Count;
        }

        /// <summary>
        /// Gives every padded column a list, then stamps each tree. Structure cell (x, y, z) lands
        /// at world (tree.x + x - OffsetX, tree.y + y, tree.z + z - OffsetZ), shifted by HalfSize
        /// into the array. Example: with HalfSize 129, a cell landing at world x -130 gives array x
        /// -1 and is dropped.
        /// </summary>
        private IEnumerator FillStructureBlocks(Action onDone)
        {
            StateText = "Создание структур";
            var timer = Stopwatch.StartNew();

            var Size = CHUNK_SIZE * Width + 2;
            var HalfSize = Size / 2;

            _structureBlocks = new StructureBlocksChunk[Size, Size];
            {
                for (var x = 0; x < _structureBlocks.GetLength(0); x++)
                {
                    for (var z = 0; z < _structureBlocks.GetLength(1); z++)
                    {
                        _structureBlocks[x, z] = new StructureBlocksChunk();
                    }
                }
            }

            foreach (var treePos in Generator.Trees)
            {
                for (var x = 0; x < _treeStruct.SizeX; x++)
                {
                    for (var z = 0; z < _treeStruct.SizeZ; z++)
                    {
                        for (var y = 0; y < _treeStruct.SizeY; y++)
                        {
                            if (!_treeStruct.HasBlock(x, y, z)) continue;
                            var ch_x = treePos.x + x - _treeStruct.OffsetX;
                            var ch_y = treePos.y + y;
                            var ch_z = treePos.z + z - _treeStruct.OffsetZ;
                            var aw_x = ch_x + HalfSize;
                            var aw_z = ch_z + HalfSize;

                            if (aw_x < 0 || aw_z < 0 || aw_x >= Size || aw_z >= Size) continue;

                            var block = _treeStruct.GetBlock(x, y, z);
                            // Where two trees overlap, the later tree's block replaces the earlier
                            // one at that height.
                            _structureBlocks[aw_x, aw_z].Add(ch_y, block.ID);
                        }
                    }
                }
                if (timer.Elapsed.TotalMilliseconds <= MaxNonGenerationFrameTime) continue;
                yield return new WaitForEndOfFrame();
                timer.Restart();
            }
            onDone();
            yield return null;
        }
        /// <summary>
        /// Called from Kill.
        /// </summary>
        private void FlushStructureBlocks()
        {
            for (var x = 0; x < _structureBlocks.GetLength(0); x++)
            {
                for (var z = 0; z < _structureBlocks.GetLength(1); z++)
                {
                    // Each cell is cleared and then set to null; the emptied array then gives way to
                    // an empty one, so GenerateBlock's bounds check skips trees until the next
                    // FillStructureBlocks.
                    _structureBlocks[x, z]?.Blocks?.Clear();
                    _structureBlocks[x, z] = null;
                }
            }
            _structureBlocks = new StructureBlocksChunk[0, 0];
        }

        /// <summary>
        /// Runs UpdateWorld back to back until a slice exceeds 50 ms, then waits for the end of the
        /// frame. secondsElapsed adds up only the slices that ended in a yield.
        /// </summary>
        private IEnumerator GenerationRoutine(Action onDone)
        {
            StateText = "Визуализация";
            double secondsElapsed = 0;
            var timer = Stopwatch.StartNew();
            while (_chunksQueue.Count > 0)
            {
                IsGenerated = false;
                UpdateWorld();
                if (!(timer.Elapsed.TotalMilliseconds > MaxGenerationFrameTime)) continue;
                
                secondsElapsed += timer.Elapsed.TotalSeconds;
                yield return new WaitForEndOfFrame();
                timer.Restart();
            }
            // Update takes over any chunks queued by later edits.
            IsGenerated = true;
            Debug.Log($"Generated in {Timer} s | GenerationRoutine time: {secondsElapsed} s");
            onDone();
            yield return null;
        }
        private IEnumerator UpdateWorldRoutine()
        {
            // Processes one chunk per frame. The lights that are no longer used are deleted once,
            // after the queue empties.
            IsUpdating = true;
            while (_chunksQueue.Count > 0)
            {
                UpdateWorld();
                yield return new WaitForEndOfFrame();
            }
            Lighting.DeleteUnusedLights();
            IsUpdating = false;
            yield return null;
        }

        /// <summary>
        /// Processes the oldest queued offset. Returns null when the queue is empty or when
        /// UpdateChunk drops the chunk.
        /// </summary>
        public ChunkNode UpdateWorld()
        {
            if (_chunksQueue.Count > 0)
            {
                var pos = _chunksQueue.Dequeue();
                return UpdateChunk(pos);
            }
            return null;
        }

        public void UpdateChunkDelayed(ShortOffset3 Offset)
        {
            // Same duplicate and bounds checks as PushChunksQueue. ChunksQueueSize is left
            // unchanged, so Progress keeps its earlier total.
            if (!_chunksQueue.Contains(Offset) && IsValidChunkOffset(Offset))
            {
                _chunksQueue.Enqueue(Offset);
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public ChunkNode UpdateChunk(ShortOffset3 Offset)
        {
            // Creates a node with generated blocks if none exists. A node without a body is then
            // tested on its actual blocks: one that crosses a surface gets a prefab body and a
            // mesh, and any other is removed and null is returned. A node that already has a body
            // just rebuilds its mesh.
            ChunkNode chunk = null;

            if (!Chunks.ContainsKey(Offset))
            {
                chunk = AddChunk(Offset);
                // The node is already in Chunks, so IsAirChunk's GetBlock reads its own Blocks for
                // interior cells. They must be filled before that check.
                chunk.Blocks = GenerateBlocks(chunk.Offset);
            }

            if (Chunks.ContainsKey(Offset))
            {
                chunk = Chunks[Offset];

                if (chunk.Body == null)
                {
                    if(IsAirChunk(chunk))
                    {
                        var gameObject = Instantiate(_chunkPrefab,
                            new Vector3(chunk.Offset.x * CHUNK_SIZE, chunk.Offset.y * CHUNK_SIZE, chunk.Offset.z * CHUNK_SIZE), 
                            Quaternion.identity);

                        chunk.World = this;
                        chunk.Body = gameObject.GetComponent<Chunk>();
                        // Node and body are linked both ways before Init and Generate run on the
                        // body.
                        chunk.Body.Data = chunk;
                        chunk.Body.transform.parent = transform;
                        chunk.Body.Init(this);

                        chunk.Body.Generate();
                    }
                    else
                    {
                        // Buried or empty chunks keep no node, so later GetBlock calls there fall
                        // back to GenerateBlock.
                        RemoveChunk(chunk);
                        return null;
                    }
                }
                else
                {
                    chunk.Body.Generate();
                }
            }
            return chunk;
        }
        /// <summary>
        /// Position is the offset times 16. Example: offset (-2, 1, 0) gives (-32, 16, 0).
        /// </summary>
        public ChunkNode AddChunk(ShortOffset3 offset)
        {
            var chunk = new ChunkNode()
            {
                Offset = offset,
                Position = new Offset3(offset.x * CHUNK_SIZE, offset.y * CHUNK_SIZE, offset.z * CHUNK_SIZE)
            };

            Chunks.Add(offset, chunk);
            return chunk;
        }
        /// <summary>
        /// Destroys the body if there is one, then drops the node.
        /// </summary>
        public void RemoveChunk(ChunkNode chunk)
        {
            if (chunk.Body != null) chunk.Body.Kill();
            Chunks.Remove(chunk.Offset);
        }

        public bool IsAirChunk(ChunkNode chunk)
        {
            // The scan runs from -1 to 16 on each axis: 18 cells per axis, the chunk plus a
            // one-block shell read through GetBlock. The result is true when air (ID 0) and other
            // blocks both appear, or as soon as an ID 255 block is met. Example: a fully buried
            // chunk sees only non-zero, non-255 IDs and returns false.
            const int s = CHUNK_SIZE+1;
            var HasAir = false;
            var NoAir = false;
            
            var cpos = new Offset3(chunk.Offset.x * CHUNK_SIZE, chunk.Offset.y * CHUNK_SIZE, chunk.Offset.z * CHUNK_SIZE);

            // Scans the chunk plus a one-block border. The early return is checked after
            // each z column; a water block (ID 255) returns true immediately.
            for (var x = -1; x < s; x++)
            {
                for (var z = -1; z < s; z++)
                {
                    for (var y = -1; y < s; y++)
                    {
                        var block = GetBlock(cpos.x + x, cpos.y + y, cpos.z + z);
                        if (block.ID == 0)
                        {
                            HasAir = true;
                            continue;
                        }

                        if (block.ID != 255)
                        {
                            NoAir = true;
                            continue;
                        }
                        return true;
                    }
                    if (HasAir && NoAir) return true;
                }
            }
            return (HasAir && NoAir);
        }

        /// <summary>
        /// Height-map-only estimate used before any blocks exist. It returns true at the first
        /// sampled cell below the surface, or at the first cell at or above the surface that is at
        /// or below SeaLevel. In effect it is false only when every sampled cell lies above both.
        /// Fully buried chunks are therefore queued too, and UpdateChunk's block-level check then
        /// discards them.
        /// </summary>
        public bool IsAirChunk(ShortOffset3 pos)
        {
            var Half = (Width * CHUNK_SIZE + 2) / 2;

            const int s = CHUNK_SIZE + 2;

            var HasAir = false;
            var NoAir = false;
            var UnderGround = false;

            bool Result() => HasAir && NoAir || UnderGround;

            var cpos = GetGlobalBlockOffset(pos, new Offset3(0,0,0)); // 0 - 16

            for (var _x = 0; _x < s; _x++)
            {
                var x = _x + cpos.x - 1; // - 1 - 17
                for (var _z = 0; _z < s; _z++)
                {
                    var z = _z + cpos.z - 1; // - 1 - 17
                    // x and z span one column beyond the chunk. For Width 16, chunk -8 starts at
                    // world -129 (index 0) and chunk 7 ends at world 128 (index 257), inside the
                    // padded map.
                    var height = Generator.GetHeight(_heightMap[x + Half, z + Half]);

                    for (var _y = 0; _y < s; _y++)
                    {
                        var y = _y + cpos.y - 1; // - 1 - 17
                        if (y >= height)
                        {
                            HasAir = true;
                        }
                        else
                        {
                            NoAir = true;
                        }
                        if (y >= height && y <= Generator.SeaLevel)
                        {
                            HasAir = true;
                            NoAir = true;
                            return Result();
                        }

                        if (y < height)
                        {
                            UnderGround = true;
                            return Result();
                        }

                        // In the interior columns (_x and _z from 2 to 15), jumping _y to 15
                        // leaves only _y 0, 1, 16 and 17. These are the cells one below the chunk,
                        // its bottom layer, its top layer and one above. The border columns sample
                        // all 18 heights.
                        if (_y == 1 && _x > 1 && _x < CHUNK_SIZE && _z > 1 && _z < CHUNK_SIZE)
                        {
                            _y = 15;
                        }
                    }
                }
            }
            return Result();
        }

        /// <summary>
        /// Bounds x and z only: [-Width/2, Width/2) chunks. The y axis is unbounded. For Width 16,
        /// x and z from -8 to 7 pass.
        /// </summary>
        public bool IsValidChunkOffset(ShortOffset3 C)
        {
            var HW = Width / 2;
            if (C.x >= -HW && C.z >= -HW && C.x < HW && C.z < HW) return true;
            return false;
        }
        
        /// <summary>
        /// Reads the padded height map, so x and z must lie within -AirBlockHalfWidth to
        /// AirBlockWidth - AirBlockHalfWidth - 1 (-129 to 128 for Width 16). Outside that range the
        /// array access throws.
        /// </summary>
        public Block GenerateBlock(int x, int y, int z)
        {
            var height = _heightMap[x + AirBlockHalfWidth, z + AirBlockHalfWidth];
            return GenerateBlock(x, y, z, height);
        }
        /// <summary>
        /// Priority order: a user block at the position, then a structure block in that column and
        /// height, then terrain from the height value, caves and sea level.
        /// </summary>
        public Block GenerateBlock(int x, int y, int z, float height)
        {
            var pos = new ShortOffset3(x, y, z);
            BlocksCounter++;
            
            // The Count check skips the lookup entirely when there are no edits.
            if (UserBlocks.Count > 0 && UserBlocks.ContainsKey(pos)) 
            {
                return UserBlocks[pos];
            }

            if (GenerateTrees)
            {
                var axisX = x + AirBlockHalfWidth;
                var axisZ = z + AirBlockHalfWidth;
                // The bounds check also covers the empty 0 by 0 array that exists before
                // FillStructureBlocks and after Kill.
                if (axisX >= 0 && axisX < _structureBlocks.GetLength(0) && axisZ >= 0 && axisZ < _structureBlocks.GetLength(1))
                {
                    var blockId = _structureBlocks[axisX, axisZ].Get(y);
                    if (blockId != -1) 
                    {
                        return new Block {ID = (byte) blockId};
                    }
                }
            }

            // ReSharper disable once TooWideLocalVariableScope
            byte ID;
            byte shape = 0;
            // Converts the raw height-map value to a block height. Comparing y with it decides
            // solid ground.
            var blockHeight = Generator.GetHeight(height);

            ID = 0;
            shape = _landscapeShape;

            if (y <= blockHeight)
            {
                var cave = false;
                // CanBuild uses strict bounds, so for Width 16 caves are carved only for x and z
                // from -127 to 126. The outermost columns stay solid.
                if (CanBuild(x, y, z) && GenerateCaves)
                {
                    cave = Generator.IsCave(x, y, z);
                }
                if (cave == false)
                {
                    // The top cell gets the surface ID, the next three get ID 3, and deeper cells
                    // get ID 2. Example: with blockHeight 20, y = 20 is the top, 17 to 19 are ID
                    // 3, and 16 and below are ID 2.
                    var difference = blockHeight - y;
                    if (difference == 0)
                    {
                        // Top block by SurfaceType. For 0, ID 4 below SeaLevel and ID 1 otherwise.
                        // For 1, always ID 4. For 2, ID 4 below y 23 and ID 52 otherwise. Any
                        // other SurfaceType leaves ID 0, so the top cell is air.
                        switch (SurfaceType)
                        {
                            case 0:
                                if (y < Generator.SeaLevel) ID = 4;
                                else ID = 1;
                                break;
                            case 1:
                                ID = 4;
                                break;
                            case 2:
                                if (y < 23) ID = 4;
                                else ID = 52; 
                                break;
                        }
                    }
                    else if (difference < 4) ID = 3;
                    else ID = 2;
                }
            }
            else if (GenerateWater && y < Generator.SeaLevel)
            {
                // Cells above the ground but below SeaLevel get ID 255. With SurfaceType 2 the
                // layer at y 23 gets ID 206 instead.
                ID = 255;
                if (SurfaceType == 2 && y == 23) ID = 206;
            }

            // Air never carries the landscape shape, so empty cells always have shape 0.
            if (ID == 0) shape = 0;

            return new Block()
            {
                ID = ID,
                Shape = shape,
            };
        }
        /// <summary>
        /// Fills a 16-cube indexed [x, y, z] in local coordinates. The height is read once per
        /// column and passed to GenerateBlock, avoiding a height-map lookup per cell.
        /// </summary>
        public Block[,,] GenerateBlocks(ShortOffset3 offset)
        {
            var blocks = new Block[CHUNK_SIZE,CHUNK_SIZE,CHUNK_SIZE];

            var boundx = offset.x * CHUNK_SIZE;
            var boundy = offset.y * CHUNK_SIZE;
            var boundz = offset.z * CHUNK_SIZE;

            for (var x = 0; x < CHUNK_SIZE; x++)
            {
                for (var z = 0; z < CHUNK_SIZE; z++)
                {
                    var axisX = boundx + x;
                    var axisZ = boundz + z;

                    var height = _heightMap[axisX + AirBlockHalfWidth, axisZ + AirBlockHalfWidth];

                    for (var y = 0; y < CHUNK_SIZE; y++)
                    {
                        blocks[x, y, z] = GenerateBlock(axisX, boundy + y, axisZ, height);
                    }
                }
            }
            return blocks;
        }

        public static ShortOffset3 GetChunkOffset(int x, int y, int z)
        {
            // The arithmetic shift floors negative coordinates: -1 and -16 give chunk -1, -17
            // gives -2, and 15 gives 0.
            return new ShortOffset3(x >> CHUNK_SIZE_BITS, y >> CHUNK_SIZE_BITS, z >> CHUNK_SIZE_BITS);
        }

        public static ShortOffset3 GetChunkOffset(ShortOffset3 pos)
        {
            return GetChunkOffset(pos.x, pos.y, pos.z);
        }

        /// <summary>
        /// The result indexes a node's 16-cube Blocks array in GetBlock and SetBlock, paired with
        /// GetChunkOffset for the same coordinates.
        /// </summary>
        public static ShortOffset3 GetLocalBlockOffset(int x, int y, int z)
        {
            x = OffsetHelpers.Ord(x, CHUNK_SIZE);
            y = OffsetHelpers.Ord(y, CHUNK_SIZE);
            z = OffsetHelpers.Ord(z, CHUNK_SIZE);
            return new ShortOffset3(x, y, z);
        }
        public static ShortOffset3 GetLocalBlockOffset(Offset3 pos)
        {
            return GetLocalBlockOffset(pos.x, pos.y, pos.z);
        }

        public static ShortOffset3 GetGlobalBlockOffset(ShortOffset3 chunkOffset, Offset3 localPos)
        {
            // Inverse of the chunk/local split. Example: chunk (-1, 0, 2) with local (3, 4, 5)
            // gives (-13, 4, 37).
            return new ShortOffset3(chunkOffset.x * CHUNK_SIZE + localPos.x,
                                    chunkOffset.y * CHUNK_SIZE + localPos.y,
                                    chunkOffset.z * CHUNK_SIZE + localPos.z);
        }

        /// <summary>
        /// Reads the stored block when the chunk node exists, and otherwise generates one. Nothing
        /// is stored on the generated path.
        /// </summary>
        public Block GetBlock(int x, int y, int z)
        {
            var chunkPos = GetChunkOffset(x, y, z);
            if (Chunks.ContainsKey(chunkPos))
            {
                var chunk = Chunks[chunkPos];
                var localPos = GetLocalBlockOffset(x, y, z);
                return chunk.Blocks[localPos.x, localPos.y, localPos.z];
            }

            return GenerateBlock(x, y, z);
        }

        public void SetBlock(int x, int y, int z, byte ID, Offset3 rotor, byte shape = 0, bool is_forced = false)
        {
            // Columns outside the world are ignored. y is not bounded here.
            if (!IsValidBlock(x, z)) return;

            var pos = new ShortOffset3(x, y, z);
            var chunkPos = GetChunkOffset(x, y, z);
            var localPos = GetLocalBlockOffset(x, y, z);
            // Stores the rotor's position in BlockRotations as the block's Rotation byte.
            var iRotation = (byte)Array.IndexOf(BlockRotations, rotor);

            var lastBlock = GetBlock(x, y, z);
            var newBlock = new Block()
            {
                ID = ID,
                Shape = shape,
                Rotation = iRotation
            };

            // Unless forced, placing a non-air block onto a non-air block lets the existing
            // block's shape decide the result through OnStack.
            if (!is_forced && newBlock.ID != 0 && lastBlock.ID != 0) // static shape check
            {
                newBlock = Shapes[lastBlock.Shape].OnStack(newBlock, lastBlock);
            }

            // An unchanged block returns early, so no UserBlocks entry is written and no chunk is
            // queued.
            if (lastBlock.ID == newBlock.ID && 
                lastBlock.Shape == newBlock.Shape && 
                lastBlock.Rotation == newBlock.Rotation) 
                return;

            // The edit is recorded even before generation finishes, so GenerateBlock returns it
            // when its chunk is built.
            if (!UserBlocks.ContainsKey(pos))
            {
                UserBlocks.Add(pos, newBlock);
            }
            else
            {
                UserBlocks[pos] = newBlock;
            }

            if (!IsGenerated) return;

            // UpdateChunk builds a missing chunk at once, and GenerateBlocks picks the new block
            // up from UserBlocks. If the block test rejects the chunk, no node is kept and the
            // edit lives only in UserBlocks.
            if (!Chunks.ContainsKey(chunkPos))
            {
                UpdateChunk(chunkPos);
            }
            if (Chunks.ContainsKey(chunkPos))
            {
                // A loaded chunk is patched in place and its mesh rebuild is queued, rather than
                // regenerating all of its blocks.
                Chunks[chunkPos].Blocks[localPos.x, localPos.y, localPos.z] = newBlock;
                UpdateChunkDelayed(chunkPos);

                var min = 0;
                var max = CHUNK_SIZE-1; // 15

                // Edge and corner blocks also change the meshes of neighbouring chunks: up to 6
                // face, 12 edge and 8 corner neighbours are queued. UpdateChunkDelayed drops
                // neighbours outside the world, as PushChunksQueue does.
                if (localPos.x == min) UpdateChunkDelayed(new ShortOffset3(chunkPos.x - 1, chunkPos.y, chunkPos.z));
                if (localPos.x == max) UpdateChunkDelayed(new ShortOffset3(chunkPos.x + 1, chunkPos.y, chunkPos.z));

                if (localPos.y == min) UpdateChunkDelayed(new ShortOffset3(chunkPos.x, chunkPos.y - 1, chunkPos.z));
                if (localPos.y == max) UpdateChunkDelayed(new ShortOffset3(chunkPos.x, chunkPos.y + 1, chunkPos.z));
                
                if (localPos.z == min) UpdateChunkDelayed(new ShortOffset3(chunkPos.x, chunkPos.y, chunkPos.z - 1));
                if (localPos.z == max) UpdateChunkDelayed(new ShortOffset3(chunkPos.x, chunkPos.y, chunkPos.z + 1));

                // In diagonal

                if (localPos.x == min && localPos.y == min && localPos.z == min)
                {
                    // A corner block touches three faces, so the chunk sharing only that corner is
                    // queued too. Example: local (0, 0, 0) in chunk (2, 1, 3) queues (1, 0, 2).
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x - 1, chunkPos.y - 1, chunkPos.z - 1));
                }

                if (localPos.x == min && localPos.y == min && localPos.z == max)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x - 1, chunkPos.y - 1, chunkPos.z + 1));
                }

                if (localPos.x == max && localPos.y == min && localPos.z == min) 
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x + 1, chunkPos.y - 1, chunkPos.z - 1));
                }

                if (localPos.x == max && localPos.y == min && localPos.z == max)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x + 1, chunkPos.y - 1, chunkPos.z + 1));
                }

                if (localPos.x == min && localPos.y == max && localPos.z == min)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x - 1, chunkPos.y + 1, chunkPos.z - 1));
                }

                if (localPos.x == min && localPos.y == max && localPos.z == max)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x - 1, chunkPos.y + 1, chunkPos.z + 1));
                }

                if (localPos.x == max && localPos.y == max && localPos.z == min)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x + 1, chunkPos.y + 1, chunkPos.z - 1));
                }

                if (localPos.x == max && localPos.y == max && localPos.z == max)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x + 1, chunkPos.y + 1, chunkPos.z + 1));
                }
                // neighboring
                if (localPos.x == min && localPos.z == min)
                {
                    // A block on two faces also touches the chunk across that edge. Example: local
                    // (15, 7, 0) in chunk (0, 2, 0) queues (1, 2, -1), in addition to the face
                    // neighbours (1, 2, 0) and (0, 2, -1).
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x - 1, chunkPos.y, chunkPos.z - 1));
                }

                if (localPos.x == min && localPos.z == max)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x - 1, chunkPos.y, chunkPos.z + 1)); 
                }

                if (localPos.x == max && localPos.z == min)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x + 1, chunkPos.y, chunkPos.z - 1)); 
                }

                if (localPos.x == max && localPos.z == max)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x + 1, chunkPos.y, chunkPos.z + 1));
                }

                if (localPos.x == min && localPos.y == min)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x - 1, chunkPos.y - 1, chunkPos.z));
                }

                if (localPos.x == min && localPos.y == max)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x - 1, chunkPos.y + 1, chunkPos.z));
                }

                if (localPos.x == max && localPos.y == min)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x + 1, chunkPos.y - 1, chunkPos.z));
                }

                if (localPos.x == max && localPos.y == max)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x + 1, chunkPos.y + 1, chunkPos.z));
                }

                if (localPos.y == min && localPos.z == min)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x, chunkPos.y - 1, chunkPos.z - 1));
                }

                if (localPos.y == min && localPos.z == max)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x, chunkPos.y - 1, chunkPos.z + 1));
                }

                if (localPos.y == max && localPos.z == min)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x, chunkPos.y + 1, chunkPos.z - 1)); 
                }

                if (localPos.y == max && localPos.z == max)
                {
                    UpdateChunkDelayed(new ShortOffset3(chunkPos.x, chunkPos.y + 1, chunkPos.z + 1)); 
                }
            }
        }

        public Offset3 RotateBlock(int x, int y, int z)
        {
            return RotateBlock(x, y, z, new Offset3(0, 0, 0));
        }
        /// <summary>
        /// A zero rotor means "choose automatically". Rotating the same block again gives its
        /// current index plus one, wrapping at 12, so index 11 becomes 0. For a different block,
        /// LastRotor is reused, advanced by one if it matches that block's rotation. Because of
        /// this, an explicit (0, 0, 0) cannot select entry 0. The block is always written forced,
        /// so OnStack is skipped.
        /// </summary>
        public Offset3 RotateBlock(int x, int y, int z, Offset3 newRotor)
        {
            var block = GetBlock(x, y, z);
            Offset3 _newRotor;

            if (newRotor.x == 0 && newRotor.y == 0 && newRotor.z == 0)
            {
                if (x == LastBlock.x && y == LastBlock.y && z == LastBlock.z)
                {
                    var rotation = block.Rotation + 1;
                    rotation %= BlockRotations.Length;
                    _newRotor = BlockRotations[rotation];
                }
                else
                {
                    var rotation = LastRotor;
                    if (rotation == block.Rotation) rotation = (byte)((rotation + 1) % BlockRotations.Length);
                    _newRotor = BlockRotations[rotation];
                }
            }
            else
            {
                _newRotor = newRotor;
            }

            SetBlock(x, y, z, block.ID, _newRotor, block.Shape, true);
            LastBlock = new Offset3(x, y, z);
            // Stores the table index, not the rotor, so the next call can compare it with
            // Block.Rotation.
            LastRotor = (byte)Array.IndexOf(BlockRotations, _newRotor);
            return _newRotor;
        }

        /// <summary>
        /// Turns player yaw into 90-degree steps: yaw 185 rounds to 2, and yaw 350 rounds to 4,
        /// which % 4 folds to 0. The rounded hit normal picks rX: 0 for a top face, 3 for a side, 2
        /// for a bottom, and 0 when none matches. The top-face test comes first, so a normal
        /// rounding to (1, 1, 0) gives 0.
        /// </summary>
        public static Offset3 GetBlockRotor(Transform PlayerTransform, Vector3 HitNormal)
        {
            // ReSharper disable once CompareOfFloatsByEqualityOperator
            var r = (byte)(Convert.ToByte(Mathf.RoundToInt(PlayerTransform.eulerAngles.y / 90f)) % 4);
            var normal = new Vector3(Mathf.Round(HitNormal.x), Mathf.Round(HitNormal.y), Mathf.Round(HitNormal.z));

            var rX = 0;
            int rY = r;
            var rZ = 0;

            if (normal.y == 1f)
            {
                rX = 0;
            }
            else if (normal.x == 1f || normal.x == -1f || normal.z == 1f || normal.z == -1f)
            {
                rX = 3;
            }
            else if (normal.y == -1f)
            {
                rX = 2;
            }

            return new Offset3(rX, rY, rZ);
        }

        public bool CanBuild(int x, int y, int z)
        {
            // Restrict world edges
            var HalfWidth = Width * CHUNK_SIZE / 2;
            // Half the vertical range that CanBuild accepts, so y must lie strictly between -512
            // and 511.
            var HalfHeight = 512;

            var WMinX = -HalfWidth;
            var WMaxX = +HalfWidth - 1;

            var WMinY = -HalfHeight;
            var WMaxY = +HalfHeight - 1;

            var WMinZ = -HalfWidth;
            var WMaxZ = +HalfWidth - 1;
            
            // All bounds are strict. For Width 16, x and z from -127 to 126 pass, one column short
            // of IsValidBlock on the low side and two on the high side.
            return x > WMinX && x < WMaxX && y > WMinY && y < WMaxY && z > WMinZ && z < WMaxZ;
        }

        // In comparison with CanBuild - IsValidBlock
        // doesn't check for HalfHeight. Needed for pre-generation.
        public bool IsValidBlock(int x, int z)
        {
            // Half-open range: for Width 16, x and z from -128 to 127 pass, exactly the columns
            // covered by valid chunks.
            var HalfWidth = Width * CHUNK_SIZE / 2;

            var WMinX = -HalfWidth;
            var WMaxX = +HalfWidth;

            var WMinZ = -HalfWidth;
            var WMaxZ = +HalfWidth;
            
            return x >= WMinX && x < WMaxX && z >= WMinZ && z < WMaxZ;
        }

        public float[] GetWorldBounds()
        {
            // Returns minX, minZ, maxX, maxZ in block units, with the maxima exclusive. Width 16
            // gives {-128, -128, 128, 128}.
            var HalfWidth = Width * CHUNK_SIZE / 2;

            var WMinX = -HalfWidth;
            var WMinZ = -HalfWidth;

            var WMaxX = +HalfWidth;
            var WMaxZ = +HalfWidth;

            return new float[] { WMinX, WMinZ, WMaxX, WMaxZ };
        }

        public bool IsBoundingWater(Vector3 Point)
        {
            var layerMask = 16; // 1 << 4 Water = 16
            return CheckMeshInside(Point, layerMask);
        }
        private bool CheckMeshInside(Vector3 Point, int layerMask)
        {
            // The probe starts at height 100 above the point, so geometry higher than that is
            // never counted.
            var HiPoint = new Vector3(Point.x, 100f, Point.z);

            var direction = Point - HiPoint;
            direction.Normalize();

            var hits = 0;
            var P = HiPoint;
            
            // Each hit moves the start 1/100 unit past the hit point, so the next Linecast does
            // not report the same surface again. Unity's Vector3 equality is approximate, which
            // lets the loop end once P is set to the target.
            while (P != Point)
            {
                if (Physics.Linecast(P, Point, out var hit, layerMask))
                {
                    hits++;
                    P = hit.point + direction / 100f;
                }
                else
                {
                    P = Point;
                }
            }
            // backward
            while (P != HiPoint)
            {
                if (Physics.Linecast(P, HiPoint, out var hit, layerMask))
                {
                    hits++;
                    P = hit.point + -direction / 100f;
                }
                else
                {
                    P = HiPoint;
                }
            }
            // Hits from the downward and upward passes are added together, and an odd total is
            // taken to mean the point is inside a mesh on the mask.
            return hits % 2 == 1;
        }
    }
}
