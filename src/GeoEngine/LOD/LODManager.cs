/*
 * Keeps a world reference and an empty chunk map keyed by 2D offset; Update only stores the new
 * center and touches no chunks.
 */
using System.Collections.Generic;
using UnityEngine;
using GeoEngine.Render;

namespace GeoEngine.LOD {
    public class LODManager {
        protected Dictionary<Offset2, LODChunk> Chunks;
        protected World World;
        protected Offset3 Center;

        public LODManager(World World) {
            this.World = World;
            this.Chunks = new Dictionary<Offset2, LODChunk>();
        }

        public void Update(Offset3 centerPosition) {
            Center = centerPosition;
        }
    }
}
