/*
 * Computes corner light values for one 16-block cube from the solid blocks around each corner, and
 * hands them out per block as a LightCharge. The constructor copies solid block IDs into a padded
 * grid. It then gives each of the 17 by 17 by 17 corners a value chosen by how many of the eight
 * cells meeting there are empty. Get picks a block's eight corners after turning the corner
 * offsets by the block's rotor, and LightCharge regroups them into four-value faces for
 * MeshData.AddColorsQuad.
 */
using System.Runtime.CompilerServices;

namespace GeoEngine
{
    public class SpeudoLight
    {
        private readonly byte[,,] _blocks;
        private readonly byte[,,] _verts;
        private readonly byte[] _lightCharges = {0xFF, 0xA0, 0xA0, 0x80};

        public SpeudoLight(Chunk chunk)
        {
            // _blocks holds chunk coordinates -1..16 shifted by one, so indices 0 and 17 are the
            // layers just outside 0..15. In _verts, index v is the corner at chunk coordinate v.
            _blocks = new byte[18, 18, 18];
            _verts = new byte[17, 17, 17];

            for (int x = -1; x < 17; x++)
            {
                for (int y = -1; y < 17; y++)
                {
                    for (int z = -1; z < 17; z++)
                    {
                        var block = chunk.GetBlock(x, y, z);
                        if (block.ID != 0)
                        {
                            // Only Solid-layer blocks are stored; every other layer stays 0 and
                            // counts as empty below.
                            if (chunk.Renderers[block.ID].Layer.BlockLayer == BlockLayer.Solid)
                            {
                                _blocks[x + 1, y + 1, z + 1] = block.ID;
                            }
                        }
                    }
                }
            }

            // Bounds of 17 keep x + 1 inside _blocks. Vertex (x, y, z) sees cells x and x + 1,
            // which are chunk blocks x - 1 and x.
            for (int x = 0; x < _blocks.GetLength(0) - 1; x++)
            {
                for (int y = 0; y < _blocks.GetLength(1) - 1; y++)
                {
                    for (int z = 0; z < _blocks.GetLength(2) - 1; z++)
                    {
                        byte[] blocks =
                        {
                            _blocks[x, y, z],
                            _blocks[x + 1, y, z],
                            _blocks[x, y + 1, z],
                            _blocks[x + 1, y + 1, z],
                            _blocks[x, y, z + 1],
                            _blocks[x + 1, y, z + 1],
                            _blocks[x, y + 1, z + 1],
                            _blocks[x + 1, y + 1, z + 1]
                        };
                        byte emptyCount = 0;
                        foreach (var block in blocks) {
                            // Counting stops at four empty blocks, so emptyCount ranges from 0 to 4.
                            if (emptyCount >= 4)
                            {
                                break;
                            }
                            
                            if (block == 0)
                            {
                                emptyCount++;
                            }
                        }

                        // When emptyCount is 4 the modulo wraps it to index 0, giving the same full 0xFF as
                        // a fully enclosed vertex.
                        emptyCount %= (byte) _lightCharges.Length;
                        // Zero empty cells select the first entry, one or two empty cells the
                        // second or third, and three empty cells the fourth.
                        _verts[x, y, z] = _lightCharges[emptyCount];
                    }
                }
            }
        }

        public LightCharge Get(int x, int y, int z, Offset3 rotor)
        {
            // Coordinates are reduced to 0..15, so 17 reads as 1 and -1 reads as 15.
            x &= 15;
            y &= 15;
            z &= 15;

            Offset3 TLB, TLF, TRB, TRF, BLF, BLB, BRF, BRB;

            // Each corner starts as a ±1 offset from the block centre. Quarter turns keep every
            // component at ±1, and Norm maps -1 to 0, so each lookup lands on x or x + 1, within
            // 0..16.
            var o = new Offset3(-1, 1, -1);
            TLB = Norm(o.Rotate(rotor));

            o = new Offset3(-1, 1, 1);
            TLF = Norm(o.Rotate(rotor));

            o = new Offset3(1, 1, -1);
            TRB = Norm(o.Rotate(rotor));

            o = new Offset3(1, 1, 1);
            TRF = Norm(o.Rotate(rotor));

            o = new Offset3(-1, -1, 1);
            BLF = Norm(o.Rotate(rotor));

            o = new Offset3(-1, -1, -1);
            BLB = Norm(o.Rotate(rotor));

            o = new Offset3(1, -1, 1);
            BRF = Norm(o.Rotate(rotor));

            o = new Offset3(1, -1, -1);
            BRB = Norm(o.Rotate(rotor));

            // Unrotated, TRF is (1, 1, 1) and reads _verts[x + 1, y + 1, z + 1]. A rotor only
            // changes which corner fills which named slot.
            return new LightCharge()
            {
                TLB = _verts[x + TLB.x, y + TLB.y, z + TLB.z],
                TLF = _verts[x + TLF.x, y + TLF.y, z + TLF.z],
                TRB = _verts[x + TRB.x, y + TRB.y, z + TRB.z],
                TRF = _verts[x + TRF.x, y + TRF.y, z + TRF.z],
                BLF = _verts[x + BLF.x, y + BLF.y, z + BLF.z],
                BLB = _verts[x + BLB.x, y + BLB.y, z + BLB.z],
                BRF = _verts[x + BRF.x, y + BRF.y, z + BRF.z],
                BRB = _verts[x + BRB.x, y + BRB.y, z + BRB.z]
            };
        }

        private Offset3 Norm(Offset3 O)
        {
            int x = O.x < 0 ? 0 : O.x;
            int y = O.y < 0 ? 0 : O.y;
            int z = O.z < 0 ? 0 : O.z;

            return new Offset3(x, y, z);
        }
    }

    public struct LightCharge
    {
        public byte TRB { get; set; }
        public byte TLB { get; set; }
        public byte TLF { get; set; }
        public byte TRF { get; set; }
        public byte BRF { get; set; }
        public byte BRB { get; set; }
        public byte BLF { get; set; }
        public byte BLB { get; set; }

        /// <summary>
        /// Each face method returns four of the eight corners, the count AddColorsQuad reads. The
        /// array order decides which quad vertex gets each value.
        /// </summary>
        public byte[] Top()
        {
            return new[] {TLB, TLF, TRB, TRF};
        }

        public byte[] Bottom()
        {
            return new[] {BLF, BLB, BRF, BRB};
        }

        public byte[] Left()
        {
            return new[] {BLF, TLF, BLB, TLB};
        }

        public byte[] Right()
        {
            return new[] {BRB, TRB, BRF, TRF};
        }

        public byte[] Back()
        {
            return new[] {BLB, TLB, BRB, TRB};
        }

        public byte[] Forward()
        {
            return new[] {BRF, TRF, BLF, TLF};
        }
    }
}
