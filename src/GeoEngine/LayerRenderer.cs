using System;
using UnityEngine;

namespace GeoEngine
{
    /// <summary>
    /// Called for each block a chunk bakes into this layer, after its shape has added the faces.
    /// </summary>
    public delegate void LayerBakeHandler(int x, int y, int z, World world, Chunk chunk, MeshData data, Block block);

    /// <summary>
    /// One render layer of the chunks: its material, draw order and hooks. Each chunk gives every
    /// layer it holds blocks of a child object of its own, made with the layer's material.
    /// </summary>
    public class LayerRenderer
    {
        public BlockLayer BlockLayer { get; }
        public Material Material { get; }

        /// <summary>
        /// The sorting order of the layer's renderers.
        /// </summary>
        public int Order { get; }

        private Action<GameObject> _onCreate;
        private LayerBakeHandler _onBake;

        public LayerRenderer(BlockLayer blockLayer, Material material, int order = 0)
        {
            BlockLayer = blockLayer;
            Material = material;
            Order = order;
        }

        /// <summary>
        /// Runs once on each layer object a chunk creates, after its mesh components are added.
        /// </summary>
        public LayerRenderer OnCreate(Action<GameObject> onCreate)
        {
            _onCreate += onCreate;
            return this;
        }

        public LayerRenderer OnBake(LayerBakeHandler onBake)
        {
            _onBake += onBake;
            return this;
        }

        public void Create(GameObject layerObject)
        {
            _onCreate?.Invoke(layerObject);
        }

        public void Bake(int x, int y, int z, World world, Chunk chunk, MeshData data, Block block)
        {
            _onBake?.Invoke(x, y, z, world, chunk, data, block);
        }
    }
}
