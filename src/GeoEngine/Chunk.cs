using System.Collections.Generic;
using GeoEngine.Render;
using UnityEngine;

namespace GeoEngine
{
    /// <summary>
    /// The body of a meshed chunk, on an instance of World._chunkPrefab. Each render layer the
    /// chunk holds blocks of gets a child object with MeshFilter, MeshRenderer and MeshCollider,
    /// tagged "Chunk", which Generate fills from the blocks through their shapes.
    /// </summary>
    public class Chunk : MonoBehaviour
    {
        /// <summary>
        /// The Unity layer of the water meshes, which World.IsBoundingWater tests with mask 16.
        /// </summary>
        private const int WaterObjectLayer = 4;

        public ChunkNode Data { get; set; }
        public World World { get; private set; }
        public SpeudoLight LightData { get; private set; }

        /// <summary>
        /// Indexed by block ID.
        /// </summary>
        public BlockRenderer[] Renderers { get; private set; }

        private readonly Dictionary<BlockLayer, MeshData> _meshes = new Dictionary<BlockLayer, MeshData>();
        private BlockLayer _bakingLayer = BlockLayer.Solid;

        private static World _renderersWorld;
        private static BlockPrototype[] _renderersBlocks;
        private static BlockRenderer[] _renderers;

        public void Init(World world)
        {
            World = world;
            Renderers = GetRenderers(world);
        }

        /// <summary>
        /// Bakes every block of Data.Blocks into the layer meshes. Faces are culled against the
        /// neighbours, including those in the next chunks, so a rebuild is needed whenever a block
        /// on the border changes.
        /// </summary>
        public void Generate()
        {
            LightData = new SpeudoLight(this);

            foreach (var mesh in _meshes.Values)
            {
                mesh.Flush();
            }

            var blocks = Data.Blocks;
            for (var x = 0; x < World.CHUNK_SIZE; x++)
            {
                for (var y = 0; y < World.CHUNK_SIZE; y++)
                {
                    for (var z = 0; z < World.CHUNK_SIZE; z++)
                    {
                        var block = blocks[x, y, z];
                        if (block.ID == 0) continue;

                        var renderer = Renderers[block.ID];
                        var mesh = GetMesh(renderer.Layer);

                        _bakingLayer = renderer.Layer.BlockLayer;
                        renderer.GetShape(World, block).Bake(x, y, z, World, this, mesh, block);
                        renderer.Layer.Bake(x, y, z, World, this, mesh, block);
                    }
                }
            }
            _bakingLayer = BlockLayer.Solid;

            foreach (var layer in new List<BlockLayer>(_meshes.Keys))
            {
                var mesh = _meshes[layer];
                if (mesh.HasVerts)
                {
                    mesh.Apply();
                }
                else
                {
                    mesh.Kill();
                    _meshes.Remove(layer);
                }
            }
        }

        public void Kill()
        {
            foreach (var mesh in _meshes.Values)
            {
                mesh.Kill();
            }
            _meshes.Clear();
            Destroy(gameObject);
        }

        /// <summary>
        /// Local coordinates; cells outside 0..15 are read from the world, so x = -1 is the last
        /// column of the chunk before this one.
        /// </summary>
        public Block GetBlock(int x, int y, int z)
        {
            if (((x | y | z) & ~(World.CHUNK_SIZE - 1)) == 0)
            {
                return Data.Blocks[x, y, z];
            }
            return World.GetBlock(Data.Position.x + x, Data.Position.y + y, Data.Position.z + z);
        }

        /// <summary>
        /// Whether the cell leaves a face toward it open. mask is a bit set of shape IDs: only a
        /// neighbour whose shape bit is in it can close the face, so mask 0 never culls. A
        /// neighbour of another render layer closes it only when it is opaque (solid or glowing),
        /// so faces stay drawn behind glass, water and plants.
        /// </summary>
        public bool IsAir(int x, int y, int z, int mask)
        {
            var block = GetBlock(x, y, z);
            if (block.ID == 0 || ((1 << block.Shape) & mask) == 0) return true;

            var layer = Renderers[block.ID].Layer.BlockLayer;
            if (layer == _bakingLayer) return false;
            return layer != BlockLayer.Solid && layer != BlockLayer.Glowing;
        }

        /// <summary>
        /// Like IsAir, but without the split by render layer: any block whose shape bit is in mask
        /// counts as filled.
        /// </summary>
        public bool IsAirNoSplit(int x, int y, int z, int mask)
        {
            var block = GetBlock(x, y, z);
            return block.ID == 0 || ((1 << block.Shape) & mask) == 0;
        }

        private MeshData GetMesh(LayerRenderer layer)
        {
            if (_meshes.TryGetValue(layer.BlockLayer, out var mesh)) return mesh;

            var go = new GameObject(layer.BlockLayer.ToString())
            {
                tag = "Chunk"
            };
            if (layer.BlockLayer == BlockLayer.Water) go.layer = WaterObjectLayer;
            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;

            go.AddComponent<MeshFilter>();
            var meshRenderer = go.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = layer.Material;
            meshRenderer.sortingOrder = layer.Order;
            go.AddComponent<MeshCollider>();

            mesh = new MeshData(go, layer.BlockLayer);
            _meshes.Add(layer.BlockLayer, mesh);
            layer.Create(go);
            return mesh;
        }

        /// <summary>
        /// One entry per block ID from the prototypes, shared by the chunks of a world until the
        /// prototypes or the world change.
        /// </summary>
        private static BlockRenderer[] GetRenderers(World world)
        {
            if (_renderers != null && _renderersWorld == world && _renderersBlocks == Prototypes.Blocks)
            {
                return _renderers;
            }

            var prototypes = new BlockPrototype[256];
            if (Prototypes.Blocks != null)
            {
                foreach (var prototype in Prototypes.Blocks)
                {
                    if (prototype.ID >= 0 && prototype.ID < prototypes.Length) prototypes[prototype.ID] = prototype;
                }
            }

            var renderers = new BlockRenderer[256];
            for (var id = 0; id < renderers.Length; id++)
            {
                var layer = GetLayer(id, prototypes[id]);
                if (!world.Layers.TryGetValue(layer, out var layerRenderer)) layerRenderer = world.Layers[BlockLayer.Solid];
                renderers[id] = new BlockRenderer
                {
                    Layer = layerRenderer,
                    Shape = prototypes[id]?.Shape
                };
            }

            _renderersWorld = world;
            _renderersBlocks = Prototypes.Blocks;
            _renderers = renderers;
            return renderers;
        }

        /// <summary>
        /// The prototype's own layer when it names one; otherwise ID 255 is water, light blocks
        /// glow, glass is transparent and the rest is solid.
        /// </summary>
        private static BlockLayer GetLayer(int id, BlockPrototype prototype)
        {
            if (prototype?.Layer != null) return prototype.Layer.Value;
            if (id == 255) return BlockLayer.Water;
            if (prototype == null) return BlockLayer.Solid;
            if (prototype.IsLight) return BlockLayer.Glowing;
            if (prototype.Category == ItemCategories.Glass) return BlockLayer.Transparent;
            return BlockLayer.Solid;
        }
    }
}
