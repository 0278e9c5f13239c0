/*
 * Tests the voxel world engine: generating terrain from a seed, saving and loading, placing,
 * merging and turning blocks, building chunk meshes and hiding faces, editor fills, preview maps
 * and the block atlas. Each test builds its world through the WorldScene helpers. NewWorld resets
 * the engine and registers the chunk prefab. Generate applies options before Setup and waits for
 * generation, Settle waits for meshing, and Faces counts quads in one layer of a chunk mesh. An
 * edit only shows in a mesh after Settle has run. All classes share the "Engine" collection, so
 * xUnit runs them one at a time, and the engine's static state is not shared between tests running
 * at once.
 */
using System;
using System.Linq;
using Forge;
using GeoEngine;
using GeoEngine.Serializing;
using GeoEngine.Shapes;
using UnityEngine;
using Xunit;
using static WorldScene;

/// <summary>
/// The world engine as the game scene holds it: a "GeoEngine" object with World and the chunk
/// prefab, driven by the player loop.
/// </summary>
[Collection("Engine")]
public class WorldTests
{
    /// <summary>
    /// Block IDs used below; 192 is the ID the rule tests find in the Transparent layer rather than
    /// the Solid one.
    /// </summary>
    private const byte Stone = 2, Planks = 5, Bricks = 7, Glass = 192;
    /// <summary>
    /// The zero turn; a block placed with it has rotation index 0, because the first RotateBlock
    /// call moves it to BlockRotations[1].
    /// </summary>
    private static readonly Offset3 NoTurn = new Offset3(0, 0, 0);

    // ---- jobs ----

    [Fact]
    public void SetupGeneratesTheSameWorldFromTheSameSeedAndOptions()
    {
        // Reads 64 columns (x from -32 to 31) at five heights, with z = x / 2 using truncating
        // division (x = -3 gives z = -1). Each value is packed as ID * 1000 + Shape, so a
        // difference in either one shows: stone with shape 15 gives 2015.
        int[] Sample(World w) => Enumerable.Range(-32, 64).SelectMany(x =>
            new[] { 1, 20, 24, 30, 40 }.Select(y => w.GetBlock(x, y, x / 2).ID * 1000 + w.GetBlock(x, y, x / 2).Shape)).ToArray();

        var first = Plains(42);
        var a = Sample(first);
        Assert.NotEmpty(first.Chunks.GetData());
        // At least one chunk must have a Solid mesh with vertices, so generation also starts
        // meshing.
        Assert.True(first.Chunks.GetData().Values.Any(n => n.Body != null && LayerMesh(first, n.Position.x, n.Position.y, n.Position.z)?.vertexCount > 0));
        Assert.Equal(0, first.GetBlock(5, 90, 5).ID);
        Assert.Equal(Stone, first.GetBlock(5, 2, 5).ID);
        // Generated stone comes with shape 15, the same shape the polygon-block rule tests place
        // by hand.
        Assert.Equal(15, first.GetBlock(5, 2, 5).Shape);

        var again = Sample(Plains(42));
        var other = Sample(Plains(43));

        // The same seed and options must give identical samples, and a seed one apart must differ
        // in at least one of the 320 values.
        Assert.Equal(a, again);
        Assert.NotEqual(a, other);
    }

    [Fact]
    public void SerializeDataAndDeserializeDataBringBackSettingsAndEdits()
    {
        // The options run before Setup (see Generate), so they affect the generated terrain and
        // are what SerializeData writes.
        var world = Generate(7, w =>
        {
            w.LandscapeType = 3;
            w.SurfaceType = 1;
            w.IsCubicLandscape = true;
            w.GenerateWater = false;
            w.GenerateTrees = false;
            w.GenerateCaves = true;
        });
        // The rotation is stored as an index into BlockRotations, so this brick loads back with
        // Rotation 5 and Shape 6.
        world.SetBlock(3, 50, 3, Bricks, World.BlockRotations[5], 6);
        world.SetBlock(-20, 40, -17, Glass, NoTurn);
        // Clearing a generated stone cell is also recorded as a user block (ID 0), which is why
        // three user blocks come back.
        world.SetBlock(10, 2, -9, 0, NoTurn);
        var saved = new KeySet();
        world.SerializeData(saved);
        // The same separator must be passed to KeySet.Parse on load.
        var text = saved.ToString('¡');

        // Width 16 is given on purpose: the loaded Width of 4 proves the width comes from the
        // saved data. NewWorld resets the engine, which also ends the first world.
        var loaded = NewWorld(16);
        loaded.DeserializeData(KeySet.Parse(text, '¡'));
        Assert.True(Engine.FramesUntil(() => loaded.IsGenerated));

        Assert.Equal(4, loaded.Width);
        // The seed is checked on the static generator, not on the world.
        Assert.Equal(7, GeoEngine.Generator.Seed);
        Assert.Equal((3, 1), (loaded.LandscapeType, loaded.SurfaceType));
        Assert.True(loaded.IsCubicLandscape && loaded.GenerateCaves);
        Assert.False(loaded.GenerateWater || loaded.GenerateTrees);
        Assert.Equal(3, loaded.UserBlocks.Count);
        var brick = loaded.GetBlock(3, 50, 3);
        Assert.Equal((Bricks, (byte)6, (byte)5), (brick.ID, brick.Shape, brick.Rotation));
        Assert.Equal(Glass, loaded.GetBlock(-20, 40, -17).ID);
        Assert.Equal(0, loaded.GetBlock(10, 2, -9).ID);
        // The stone right above the cleared cell stays, so only the edited cell changed.
        Assert.Equal(Stone, loaded.GetBlock(10, 3, -9).ID);
    }

    [Fact]
    public void SetBlockRotateBlockAndGetBlockPlaceTurnPickAndRemove()
    {
        var world = Plains();

        // Placing the same block and shape a second time merges rather than overwrites: two
        // shape-1 planks make shape 0.
        world.SetBlock(3, 60, 3, Planks, NoTurn, 1);
        Assert.Equal((Planks, (byte)1), (world.GetBlock(3, 60, 3).ID, world.GetBlock(3, 60, 3).Shape));
        world.SetBlock(3, 60, 3, Planks, NoTurn, 1);
        Assert.Equal(0, world.GetBlock(3, 60, 3).Shape);

        // RotateBlock returns the new rotor, which is the next entry of BlockRotations, and stores
        // that entry's index as Rotation.
        var rotor = world.RotateBlock(3, 60, 3);
        Assert.Equal(World.BlockRotations[1], rotor);
        Assert.Equal(1, world.GetBlock(3, 60, 3).Rotation);
        world.RotateBlock(3, 60, 3);
        Assert.Equal(2, world.GetBlock(3, 60, 3).Rotation);

        world.SetBlock(3, 60, 3, 0, NoTurn);
        Assert.Equal(0, world.GetBlock(3, 60, 3).ID);

        // A width-4 world covers x from -32 to 31. A write at -128 is dropped: it is not clamped
        // onto the edge column and adds no user block.
        world.SetBlock(-128, 60, 0, Planks, NoTurn);
        Assert.Equal(0, world.GetBlock(-32, 60, 0).ID);
        Assert.False(world.UserBlocks.ContainsKey(new ShortOffset3(-128, 60, 0)));
    }

    /// <summary>
    /// Each row reads as below + placed = merged for the same block ID; for example, 9 with 2 on
    /// top gives 0, and 1 with 10 gives 11.
    /// </summary>
    [Theory]
    [InlineData(2, 2, 1)]
    [InlineData(2, 1, 9)]
    [InlineData(1, 2, 9)]
    [InlineData(9, 2, 0)]
    [InlineData(1, 10, 11)]
    public void StackingTheSameBlockMergesShapes(byte below, byte placed, byte merged)
    {
        var world = Plains();
        world.SetBlock(3, 60, 3, Planks, NoTurn, below);
        world.SetBlock(3, 60, 3, Planks, NoTurn, placed);
        Assert.Equal(merged, world.GetBlock(3, 60, 3).Shape);
    }

    [Fact]
    public void StackingAnotherBlockOrAShapeWithoutARuleReplacesIt()
    {
        var world = Plains();
        world.SetBlock(3, 60, 3, Planks, NoTurn, 1);
        // Placing a different block ID replaces the cell even when the shape is the same.
        world.SetBlock(3, 60, 3, Bricks, NoTurn, 1);
        Assert.Equal((Bricks, (byte)1), (world.GetBlock(3, 60, 3).ID, world.GetBlock(3, 60, 3).Shape));

        // Shapes 3 and 1 have no merge rule, so the placed shape wins.
        world.SetBlock(4, 60, 3, Planks, NoTurn, 3);
        world.SetBlock(4, 60, 3, Planks, NoTurn, 1);
        Assert.Equal(1, world.GetBlock(4, 60, 3).Shape);
    }

    [Fact]
    public void ChunkMeshesShowSixFacesOfALoneCubeAndHideTheFacesBetweenTwo()
    {
        var world = Plains();
        world.SetBlock(3, 60, 3, Planks, NoTurn);
        Settle(world);
        // Faces counts every quad in the chunk's layer, so a lone cube gives 6 quads, that is 12
        // triangles.
        Assert.Equal(6, Faces(world, 3, 60, 3));
        var mesh = LayerMesh(world, 3, 60, 3);
        Assert.Equal(12, mesh.triangles.Length / 3);
        Assert.Equal("Chunk", world.Chunks[World.GetChunkOffset(3, 60, 3)].Body.transform.Find("Solid").gameObject.tag);
        // Vertices are chunk-local: y 60 lies in a chunk whose cells are 16 high, so the cube
        // spans 60 mod 16 = 12 up to 13.
        Assert.All(mesh.vertices, v => Assert.InRange(v.y, 12f, 13f));

        world.SetBlock(4, 60, 3, Planks, NoTurn);
        Settle(world);
        // Two touching cubes show 5 faces each. The check below reuses the mesh read before the
        // edit, so it relies on the layer updating the same Mesh object. It groups every four
        // consecutive vertices as one quad and finds no quad in the shared plane x = 4.
        Assert.Equal(10, Faces(world, 3, 60, 3));
        Assert.DoesNotContain(mesh.vertices.Select((v, i) => (v, i)).GroupBy(p => p.i / 4),
            quad => quad.All(p => Mathf.Approximately(p.v.x, 4f)));
    }

    [Fact]
    public void CubesOnAChunkBorderHideTheFacesTowardTheNextChunk()
    {
        // Cells 15 and 16 lie in neighbouring 16-wide chunks, and each chunk's mesh is counted on
        // its own.
        var world = Plains();
        world.SetBlock(15, 60, 3, Planks, NoTurn);
        world.SetBlock(16, 60, 3, Planks, NoTurn);
        Settle(world);
        Assert.Equal(5, Faces(world, 15, 60, 3));
        Assert.Equal(5, Faces(world, 16, 60, 3));

        world.SetBlock(16, 60, 3, 0, NoTurn);
        Settle(world);
        // Removing the neighbour rebuilds the first chunk, bringing back its sixth face.
        Assert.Equal(6, Faces(world, 15, 60, 3));
    }

    [Fact]
    public void ACubeOnTheWorldsOuterChunkFaceIsMeshedAndNoChunkBeyondIsMade()
    {
        // -32 is the outermost column. Its face toward -33 is still drawn, and no chunk is created
        // past the edge.
        var world = Plains();
        world.SetBlock(-32, 60, 0, Planks, NoTurn);
        Settle(world);
        Assert.Equal(6, Faces(world, -32, 60, 0));
        Assert.False(world.Chunks.ContainsKey(World.GetChunkOffset(-33, 60, 0)));
    }

    [Fact]
    public void RemovingTheLastBlockOfALayerDestroysItsMesh()
    {
        var world = Plains();
        world.SetBlock(3, 60, 3, Planks, NoTurn);
        Settle(world);
        var mesh = LayerMesh(world, 3, 60, 3);

        world.SetBlock(3, 60, 3, 0, NoTurn);
        Settle(world);
        // The mesh was destroyed; Unity's overloaded == reports a destroyed object as equal to
        // null.
        Assert.True(mesh == null);
    }

    [Fact]
    public void EditorCubeFillsSolidStrokeWallsAndClear()
    {
        var world = Plains();
        var editor = world.Editor;
        // Counts bricks in an inclusive box; for example, 0..2 on each axis is 3 × 3 × 3 = 27
        // cells.
        int Count(int x0, int y0, int z0, int x1, int y1, int z1) =>
            Enumerable.Range(x0, x1 - x0 + 1).Sum(x => Enumerable.Range(y0, y1 - y0 + 1).Sum(y =>
                Enumerable.Range(z0, z1 - z0 + 1).Count(z => world.GetBlock(x, y, z).ID == Bricks)));

        // The corners are given high-to-low, and the fill still covers the whole 3 × 3 × 3 box, so
        // corner order does not matter.
        editor.Select(new Offset3(2, 50, 2), new Offset3(0, 52, 0));
        editor.Fill(new Cube(), new Block { ID = Bricks }, FillMethod.Solid);
        Assert.Equal(27, Count(0, 50, 0, 2, 52, 2));

        // An empty Block (ID 0) clears the selection.
        editor.Fill(new Cube(), new Block(), FillMethod.Solid);
        Assert.Equal(0, Count(0, 50, 0, 2, 52, 2));

        editor.Select(new Offset3(-6, 50, -6), new Offset3(-2, 54, -2));
        // Stroke fills only the shell of the 5 × 5 × 5 box: 125 cells minus the 3 × 3 × 3 core =
        // 98, and the core stays empty.
        editor.Fill(new Cube(), new Block { ID = Bricks }, FillMethod.Stroke);
        Assert.Equal(125 - 27, Count(-6, 50, -6, -2, 54, -2));
        Assert.Equal(0, Count(-5, 51, -5, -3, 53, -3));

        // Walls fills the four sides through all five layers with no floor or ceiling: 16 ring
        // cells × 5 layers = 80 = 125 - 45. So the top centre is empty while a side cell on the
        // top layer is filled.
        editor.CubeAround(new Offset3(8, 60, 8), 2, new Block { ID = Bricks }, FillMethod.Walls);
        Assert.Equal(125 - 45, Count(6, 58, 6, 10, 62, 10));
        Assert.Equal(0, world.GetBlock(8, 62, 8).ID);
        Assert.Equal(Bricks, world.GetBlock(6, 62, 8).ID);
        // CubeAround leaves the selection on the corners of the box it filled.
        Assert.Equal((new Offset3(6, 58, 6), new Offset3(10, 62, 10)), (editor.SelectionA, editor.SelectionB));

        editor.CubeAround(new Offset3(8, 60, 8), 2, new Block());
        Assert.Equal(0, Count(6, 58, 6, 10, 62, 10));
        Settle(world);
        // After clearing, the chunk holding that cell has no Solid quads at all.
        Assert.Equal(0, Faces(world, 8, 60, 8));
    }

    [Fact]
    public void EditorSphereFillsSolidStrokeAndClear()
    {
        var world = Plains();
        var editor = world.Editor;
        var center = new Offset3(0, 60, 0);

        // A solid sphere of radius 3 keeps the block's shape. Cells at squared distance 9 and 12
        // from the centre are filled, while 13 and 27 stay empty.
        editor.SphereAround(center, 3, new Block { ID = Bricks, Shape = 1 });
        Assert.Equal((Bricks, (byte)1), (world.GetBlock(0, 60, 0).ID, world.GetBlock(0, 60, 0).Shape));
        Assert.Equal(Bricks, world.GetBlock(3, 60, 0).ID);
        Assert.Equal(Bricks, world.GetBlock(0, 57, 0).ID);
        Assert.Equal(0, world.GetBlock(3, 63, 3).ID);
        Assert.Equal(0, world.GetBlock(3, 62, 0).ID);
        Assert.Equal(Bricks, world.GetBlock(2, 62, 2).ID);

        editor.SphereAround(center, 3, new Block());
        Assert.Equal(0, world.GetBlock(0, 60, 0).ID);
        Assert.Equal(0, world.GetBlock(3, 60, 0).ID);

        // Stroke leaves the inside empty but fills the shell, including points at distance 3
        // straight out along an axis.
        editor.SphereAround(center, 3, new Block { ID = Bricks }, FillMethod.Stroke);
        Assert.Equal(0, world.GetBlock(0, 60, 0).ID);
        Assert.Equal(0, world.GetBlock(1, 60, 1).ID);
        Assert.Equal(Bricks, world.GetBlock(0, 63, 0).ID);
        Assert.Equal(Bricks, world.GetBlock(-3, 60, 0).ID);
    }

    [Fact]
    public void EditorFillsLeaveTheWorldsOuterRingAlone()
    {
        var world = Plains();
        // A fill that reaches the outer column x = -32 leaves that column empty but fills -31 next
        // to it.
        world.Editor.CubeAround(new Offset3(-32, 60, 0), 1, new Block { ID = Bricks });
        Assert.Equal(0, world.GetBlock(-32, 60, 0).ID);
        Assert.Equal(Bricks, world.GetBlock(-31, 60, 0).ID);
    }

    [Fact]
    public void GetPreviewMapDrawsTheSeedsLandAndSea()
    {
        // Builds an ungenerated world of the given landscape type, asks for a 32-pixel map of the
        // seed, and waits for the callback to hand over the texture.
        Texture2D Preview(int landscape, int seed)
        {
            var world = NewWorld();
            world.LandscapeType = landscape;
            Texture2D map = null;
            world.GetPreviewMap(32, seed, t => map = t);
            Assert.True(Engine.FramesUntil(() => map != null));
            return map;
        }
        // A pixel counts as sea when its hue lies within 0.01 of 2/3, the hue of pure blue.
        bool IsBlue(Color c) { Color.RGBToHSV(c, out var h, out _, out _); return Mathf.Abs(h - 2f / 3f) < 0.01f; }

        var flat = Preview(2, 5);
        Assert.Equal((32, 32), (flat.width, flat.height));
        Assert.DoesNotContain(flat.GetPixels(), IsBlue);

        var ocean = Preview(3, 5);
        // The ocean landscape must be more than half sea (over 512 of 1024 pixels), and drawing it
        // twice gives the same pixels.
        Assert.True(ocean.GetPixels().Count(IsBlue) > 32 * 32 / 2);
        Assert.Equal(ocean.GetPixels(), Preview(3, 5).GetPixels());
    }

    [Fact]
    public void GetPreviewMapOfAKilledWorldWithTreesDrawsTheNewWorldsPreview()
    {
        Color[] Preview(World world)
        {
            Texture2D map = null;
            world.GetPreviewMap(32, 5, t => map = t);
            Assert.True(Engine.FramesUntil(() => map != null));
            return map.GetPixels();
        }

        var killed = Plains();
        Assert.True(killed.GenerateTrees);
        // Kill is called on a generated plains world with trees. The preview drawn afterwards must
        // match a fresh, never-generated world of the same landscape type.
        killed.Kill();
        var after = Preview(killed);

        var fresh = NewWorld();
        fresh.LandscapeType = 1;
        Assert.Equal(Preview(fresh), after);
    }

    [Fact]
    public void TheAtlasGivesEachBlockTextureItsOwnTileAndMeshesUseIt()
    {
        var world = Plains();
        var tiles = TexturePacker.MainTileSet;
        var atlas = (Texture2D)TexturePacker.Tiles;
        Assert.Equal(atlas.width, atlas.height);
        // The world's solid material draws from the same atlas texture that TexturePacker holds.
        Assert.Same(atlas, world.SolidBodyMaterial.mainTexture);

        var planks = tiles.GetTilePosition(Planks, TileSet.Side.Top);
        Assert.NotEqual(planks, tiles.GetTilePosition(Bricks, TileSet.Side.Top));
        // Block 9's top tile differs from its default side tile, so one block can carry several
        // tiles.
        Assert.NotEqual(tiles.GetTilePosition(9, TileSet.Side.Default), tiles.GetTilePosition(9, TileSet.Side.Top));
        Assert.InRange(planks.x, 0f, 1f);
        Assert.InRange(planks.y, 0f, 1f);

        world.SetBlock(3, 60, 3, Planks, NoTurn);
        Settle(world);
        // Tile positions are UV centres: every UV of a planks cube must lie within half a tile of
        // the planks top tile. The 1e-5 allows for float rounding.
        var half = tiles.TileSizeRatio / 2 + 1e-5f;
        Assert.All(LayerMesh(world, 3, 60, 3).uv, uv =>
        {
            Assert.InRange(uv.x, planks.x - half, planks.x + half);
            Assert.InRange(uv.y, planks.y - half, planks.y + half);
        });
    }
}

/// <summary>
/// The rules the jobs rest on.
/// </summary>
[Collection("Engine")]
public class WorldRuleTests
{
    private static readonly Offset3 NoTurn = new Offset3(0, 0, 0);

    // ---- map data encoding ----

    [Fact]
    public void DataEncodeIsMixedRadixAndDecodeReversesIt()
    {
        // The first value is the least significant digit: 3 + 2 × 16 + 1 × 256 = 291.
        Assert.Equal(3 + 2 * 16 + 1 * 256, Data.Encode(new[] { 3, 2, 1 }, new[] { 16, 16, 16 }));
        var radices = new[] { 128, 128, 128 };
        foreach (var values in new[] { new[] { 0, 0, 0 }, new[] { 127, 0, 64 }, new[] { 127, 127, 127 } })
        {
            // Round trips hold for values from 0 up to radix - 1 in every place.
            Assert.Equal(values, Data.Decode(Data.Encode(values, radices), radices));
        }
    }

    [Fact]
    public void Base64StringsRoundTripUnicode()
    {
        var text = "WorldSeed¡12¡Имя¡Мир¡";
        var encoded = Data.EncodeBase64String(text);
        // The encoded text contains no '¡', so it can sit inside '¡'-separated key text; the
        // Cyrillic part checks that non-ASCII characters survive.
        Assert.DoesNotContain('¡', encoded);
        Assert.Equal(text, Data.DecodeBase64String(encoded));
    }

    [Theory]
    [InlineData(0, 0, 0, 1, 0, 0)]
    [InlineData(-1, 95, -16, 255, 15, 11)]
    [InlineData(127, -5, 40, 192, 6, 3)]
    public void UserBlockTextHoldsTheCellInsideItsChunkAndTheBlock(int x, int y, int z, int id, int shape, int rotation)
    {
        var block = new UserBlock
        {
            Position = new ShortOffset3(x, y, z),
            Block = new Block { ID = (byte)id, Shape = (byte)shape, Rotation = (byte)rotation }
        };

        // The text holds only the cell inside its chunk, so Parse needs the chunk offset to
        // rebuild the world position.
        var back = UserBlock.Parse(block.ToString(), World.GetChunkOffset(x, y, z));

        Assert.Equal(block.Position, back.Position);
        Assert.Equal(block.Block, back.Block);
        // The text must avoid '|', ';' and '¡', which separate chunks, blocks and keys in saved
        // map text.
        Assert.DoesNotContain(block.ToString(), c => c == '|' || c == ';' || c == '¡');
    }

    [Fact]
    public void SavedMapTextListsEachChunkOnceWithItsBlocks()
    {
        var world = NewWorld();
        // The first two cells share a chunk, and x = -1 falls in the chunk to the west.
        world.UserBlocks.Add(new ShortOffset3(1, 2, 3), new Block { ID = 5 });
        world.UserBlocks.Add(new ShortOffset3(4, 5, 6), new Block { ID = 6 });
        world.UserBlocks.Add(new ShortOffset3(-1, 2, 3), new Block { ID = 7 });
        // Init sets the seed without generating, and that seed is what SerializeData writes as
        // WorldSeed.
        GeoEngine.Generator.Init(9, world);
        var keys = new KeySet();
        world.SerializeData(keys);

        // WorldData alternates chunk and block-list entries and ends with '|', which gives 2
        // chunks × 2 entries + 1 trailing empty entry = 5.
        var parts = keys.Get("WorldData").Split('|');
        Assert.Equal(5, parts.Length);
        Assert.Equal("", parts[4]);
        // Chunk order is not fixed, so the block counts (2 and 1) are compared after sorting.
        Assert.Equal(new[] { 2, 1 }, new[] { parts[1], parts[3] }.Select(p => p.Split(';', StringSplitOptions.RemoveEmptyEntries).Length).OrderByDescending(n => n));
        Assert.Equal("9", keys.Get("WorldSeed"));
    }

    // ---- culling masks ----

    private static (World world, Func<int, int, int, BlockLayer, int> faces) Air()
    {
        // Despite the name, this builds a generated plains world. The returned function settles
        // meshing before each count, so it always sees the effect of every edit made so far.
        var world = Plains();
        return (world, (x, y, z, layer) =>
        {
            Settle(world);
            return Faces(world, x, y, z, layer);
        });
    }

    [Fact]
    public void AHalfBlockHidesNoFaceOfACubeButACubeHidesTheHalfsSide()
    {
        var (world, faces) = Air();
        world.SetBlock(3, 60, 3, 5, NoTurn, 0);
        world.SetBlock(4, 60, 3, 7, NoTurn, 1);
        // The total of 11 is the cube's six faces plus five from the half, whose side toward the
        // cube is hidden.
        Assert.Equal(6 + 5, faces(3, 60, 3, BlockLayer.Solid));
    }

    [Fact]
    public void AHalfBlockKeepsItsOpenTopUnderACube()
    {
        var (world, faces) = Air();
        world.SetBlock(3, 60, 3, 5, NoTurn, 1);
        world.SetBlock(3, 61, 3, 7, NoTurn, 0);
        // A cube resting on a half block hides nothing: 6 + 6.
        Assert.Equal(6 + 6, faces(3, 60, 3, BlockLayer.Solid));
    }

    [Fact]
    public void GlassHidesNoFaceOfSolidBlocksButGlassBesideGlassIsOneBody()
    {
        var (world, faces) = Air();
        world.SetBlock(3, 60, 3, 5, NoTurn);
        world.SetBlock(4, 60, 3, 192, NoTurn);
        // Planks keeps all 6 Solid faces next to glass, while the glass shows 5 in the Transparent
        // layer.
        Assert.Equal(6, faces(3, 60, 3, BlockLayer.Solid));
        Assert.Equal(5, faces(3, 60, 3, BlockLayer.Transparent));

        world.SetBlock(5, 60, 3, 193, NoTurn);
        // Block 193 is in the same layer: 192 now shows 4 faces and 193 shows 5.
        Assert.Equal(4 + 5, faces(3, 60, 3, BlockLayer.Transparent));
    }

    [Fact]
    public void PolygonBlocksHideFacesTowardCubesAndEachOtherButCubesShowTheirs()
    {
        var (world, faces) = Air();
        world.SetBlock(3, 60, 3, 5, NoTurn, 15);
        world.SetBlock(4, 60, 3, 5, NoTurn, 15);
        world.SetBlock(5, 60, 3, 7, NoTurn, 0);
        // Three cells in a row: shape-15 at x 3 shows 5, shape-15 at x 4 shows 4, and the cube at
        // x 5 shows all 6.
        Assert.Equal(5 + 4 + 6, faces(3, 60, 3, BlockLayer.Solid));
    }

    [Fact]
    public void PlantsAreAlwaysDrawnAndHideNothing()
    {
        var (world, faces) = Air();
        world.SetBlock(3, 60, 3, 5, NoTurn);
        world.SetBlock(3, 61, 3, 166, NoTurn);
        Assert.Equal(6, faces(3, 60, 3, BlockLayer.Solid));
        // The plant on top does not hide the planks' top face, and it draws 4 quads of its own in
        // the Grass layer.
        Assert.Equal(4, faces(3, 60, 3, BlockLayer.Grass));
    }

    // ---- atlas and shapes ----

    [Fact]
    public void AtlasMarginsRepeatTheEdgesOfTheirOwnTile()
    {
        var world = NewWorld();
        Color red = Color.red, blue = Color.blue;
        // Takes the block texture resource and overwrites it with a 2 × 2 image. SetPixels fills
        // from the bottom row, so the lower row is blue and the upper row is red.
        var texture = new DynamicResource<Texture>("Blocks/Striped", null);
        var striped = (Texture2D)texture.Get();
        striped.Resize(2, 2);
        striped.SetPixels(new[] { blue, blue, red, red });
        var tiles = new TileSet("Striped", 2, 1);
        Texture2D atlas = null;
        tiles.Created += t => atlas = (Texture2D)t;

        // ComposeTexture is a coroutine, so it is run on the world component and the atlas is
        // awaited through Created.
        world.StartCoroutine(tiles.ComposeTexture(new[] { new BlockPrototype(1, "Striped", "", ItemCategories.Wood, texture) }));
        Assert.True(Engine.FramesUntil(() => atlas != null));

        // The missing texture and this tile fill a 2 by 2 grid of 4-pixel cells; this one is top right.
        Assert.All(Enumerable.Range(4, 4), x =>
            Assert.Equal(new[] { red, red, blue, blue }, new[] { 7, 6, 5, 4 }.Select(y => atlas.GetPixel(x, y))));
    }

    [Fact]
    public void ACapsSlabFacesAreTexturedFromTheSideTheyFace()
    {
        var world = Plains();
        var layer = new GameObject("Cap");
        layer.AddComponent<MeshFilter>();
        layer.AddComponent<MeshCollider>();
        var cap = new MeshData(layer, BlockLayer.Solid);
        // Bakes the shape straight into a standalone MeshData at chunk-local (3, 12, 3), using the
        // first chunk that has a body; Apply then writes it into the MeshFilter.
        new RollCapShape().Bake(3, 12, 3, world, world.Chunks.GetData().Values.First(n => n.Body != null).Body, cap, new Block { ID = 5 });
        cap.Apply();
        var v = layer.GetComponent<MeshFilter>().mesh.vertices;
        var uv = layer.GetComponent<MeshFilter>().mesh.uv;

        // u runs to the right of a viewer facing the face: toward -x on the front, toward +x on the back.
        foreach (var (plane, sign) in new[] { (v.Max(p => p.z), -1), (v.Min(p => p.z), 1) })
        {
            // Picks the quads whose four vertices all lie on the front (or back) plane; each plane
            // must hold exactly 3 of them.
            var quads = Enumerable.Range(0, v.Length / 4).Where(q => Enumerable.Range(q * 4, 4).All(i => v[i].z == plane)).ToList();
            Assert.Equal(3, quads.Count);
            Assert.All(quads.SelectMany(q => Enumerable.Range(q * 4, 4).Select(i => (i, first: q * 4))), p =>
                Assert.Equal(sign * (v[p.i].x - v[p.first].x), (uv[p.i].x - uv[p.first].x) / TexturePacker.MainTileSet.TileSizeRatio, 3));
        }
    }

    // ---- rotations ----

    [Fact]
    public void BlockRotationsAreTwelveDistinctTurnsEachPointingTheTopElsewhere()
    {
        // Along with the 12 distinct turns: entry 0 keeps the top up, entry 8 points it down, and
        // entries 4 to 7 lay it horizontal.
        Assert.Equal(12, World.BlockRotations.Distinct().Count());
        var tops = World.BlockRotations.Select(r => new RotationModel(r).rotY).ToArray();
        Assert.Equal(new Offset3(0, 1, 0), tops[0]);
        Assert.Equal(new Offset3(0, -1, 0), tops[8]);
        Assert.All(tops.Skip(4).Take(4), t => Assert.Equal(0, t.y));
        // rotX × rotY must equal rotZ for every turn, so each turn keeps a right-handed frame; for
        // example, (1, 0, 0) × (0, 1, 0) = (0, 0, 1).
        Assert.All(World.BlockRotations.Select(r => new RotationModel(r)), m =>
            Assert.Equal(new Offset3(0, 0, 0), Sum(Cross(m.rotX, m.rotY), Neg(m.rotZ))));
    }

    /// <summary>
    /// The integer cross product of two offsets.
    /// </summary>
    private static Offset3 Cross(Offset3 a, Offset3 b) => new Offset3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    private static Offset3 Neg(Offset3 a) => new Offset3(-a.x, -a.y, -a.z);
    private static Offset3 Sum(Offset3 a, Offset3 b) => new Offset3(a.x + b.x, a.y + b.y, a.z + b.z);

    /// <summary>
    /// Each row gives the player's yaw, the normal of the face that was hit, and the expected
    /// rotor. A yaw of 0 with an upward normal gives the zero turn.
    /// </summary>
    [Theory]
    [InlineData(0f, 0, 1, 0, 0, 0, 0)]
    [InlineData(90f, 1, 0, 0, 3, 1, 0)]
    [InlineData(180f, 0, -1, 0, 2, 2, 0)]
    [InlineData(270f, 0, 0, -1, 3, 3, 0)]
    public void GetBlockRotorTurnsByThePlayersHeadingAndTheFaceHit(float yaw, float nx, float ny, float nz, int rx, int ry, int rz)
    {
        // Only the yaw is set, so only the heading and the normal can decide the rotor.
        var player = new GameObject("Player").transform;
        player.eulerAngles = new Vector3(0, yaw, 0);
        var rotor = World.GetBlockRotor(player, new Vector3(nx, ny, nz));
        Assert.Equal(new Offset3(rx, ry, rz), rotor);
        Assert.Contains(rotor, World.BlockRotations);
    }

    [Fact]
    public void RotateBlockCyclesThroughEveryTurnAndBack()
    {
        var world = Plains();
        world.SetBlock(3, 60, 3, 5, NoTurn, 6);
        // Starting from index 0, twelve turns pass through indices 1 to 11 and come back to 0,
        // while the shape is kept.
        var seen = Enumerable.Range(0, 12).Select(_ => world.RotateBlock(3, 60, 3)).ToList();
        Assert.Equal(World.BlockRotations.Skip(1).Append(World.BlockRotations[0]), seen);
        Assert.Equal(6, world.GetBlock(3, 60, 3).Shape);
        // Passing a rotor sets that turn directly instead of stepping to the next one.
        world.RotateBlock(3, 60, 3, World.BlockRotations[9]);
        Assert.Equal(9, world.GetBlock(3, 60, 3).Rotation);
    }

    [Fact]
    public void AnUpsideDownHalfBlockIsHiddenFromAboveByItsFullFace()
    {
        var (world, faces) = Air();
        // Turn 8 points the half block's top down, and the cube above hides one of its faces: 5 +
        // 6.
        world.SetBlock(3, 60, 3, 5, World.BlockRotations[8], 1);
        world.SetBlock(3, 61, 3, 7, NoTurn, 0);
        Assert.Equal(5 + 6, faces(3, 60, 3, BlockLayer.Solid));

        // With the extra true argument, the same-ID shape-1 placement gives the upright half's
        // count from the earlier test (6 + 6), not the shape-0 merge that the call without it
        // makes.
        world.SetBlock(3, 60, 3, 5, NoTurn, 1, true);
        Assert.Equal(6 + 6, faces(3, 60, 3, BlockLayer.Solid));
    }

    [Fact]
    public void RotatedMeshesTurnTheShapeAroundItsCellCentre()
    {
        var (world, faces) = Air();
        world.SetBlock(3, 60, 3, 5, World.BlockRotations[8], 1);
        Assert.Equal(6, faces(3, 60, 3, BlockLayer.Solid));
        var mesh = LayerMesh(world, 3, 60, 3);
        // The flipped half spans local y 12.5 to 13, the upper half of a cell based at 12: it was
        // turned about the cell centre at 12.5.
        Assert.Equal(12.5f, mesh.vertices.Min(v => v.y), 3);
        Assert.Equal(13f, mesh.vertices.Max(v => v.y), 3);
    }
}

/// <summary>
/// The game scene's world: a "GeoEngine" object with World and the chunk prefab.
/// </summary>
internal static class WorldScene
{
    /// <summary>
    /// The block atlas is composed once for the whole run, as the launcher does before the game
    /// scene: it lives in TexturePacker's statics, which outlast Engine.Reset. When an earlier
    /// test's reset stopped the composition half-way, it is run again.
    /// </summary>
    public static void EnsureAtlas() => TestHost.WarmUp();

    /// <summary>
    /// Warms up the atlas before resetting, since Reset would stop a composition in progress. The
    /// prefab must be registered so that Resources.Load finds "Chunk", and Width is set before the
    /// first frame runs.
    /// </summary>
    public static World NewWorld(int width = 4)
    {
        EnsureAtlas();
        Engine.Reset();
        Engine.RegisterPrefab("Chunk", go => go.AddComponent<Chunk>());
        var world = new GameObject("GeoEngine").AddComponent<World>();
        world._chunkPrefab = Resources.Load<GameObject>("Chunk");
        world.Width = width;
        Engine.Frame();
        return world;
    }

    public static World Generate(int seed, Action<World> options = null)
    {
        var world = NewWorld();
        options?.Invoke(world);
        world.Setup(seed);
        // Fails the test if generation does not finish within FramesUntil's default frame limit.
        Assert.True(Engine.FramesUntil(() => world.IsGenerated));
        return world;
    }

    public static void Settle(World world)
    {
        // Meshing is done once Progress reaches 1 and no update is still running.
        Assert.True(Engine.FramesUntil(() => world.Progress >= 1 && !world.IsUpdating));
    }

    public static Mesh LayerMesh(World world, int x, int y, int z, BlockLayer layer = BlockLayer.Solid)
    {
        var node = world.Chunks[World.GetChunkOffset(x, y, z)];
        // The layer child is named after the enum value; a missing child gives null, and so 0
        // faces in Faces.
        return node.Body.transform.Find(layer.ToString())?.GetComponent<MeshFilter>().mesh;
    }

    public static int Faces(World world, int x, int y, int z, BlockLayer layer = BlockLayer.Solid)
    {
        // Every quad has four vertices, so vertexCount / 4 is the quad count.
        return (LayerMesh(world, x, y, z, layer)?.vertexCount ?? 0) / 4;
    }

    /// <summary>
    /// Landscape type 1 with seed 42 unless another seed is given; its generated world also has
    /// trees on.
    /// </summary>
    public static World Plains(int seed = 42) => Generate(seed, w => w.LandscapeType = 1);
}
