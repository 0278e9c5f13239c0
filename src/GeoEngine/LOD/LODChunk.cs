/*
 * Holds an LOD chunk's position, scene object and size (default 16); Create just calls the
 * constructor.
 */
using UnityEngine;

namespace GeoEngine.LOD {
    public class LODChunk {
        public Offset3 Position;
        public GameObject GO;
        public int Size = 16;

        public LODChunk() { }

        public static LODChunk Create () {
            return new LODChunk();
        }
    }
}
