/*
 * Tests two helpers: ZipUtil packs files into an archive whose parent folder does not yet exist
 * and unpacks it, and it rejects an archive holding an entry that climbs out of the target;
 * KeySet's ToString output parses back to the same values. Each ZipUtilTests instance works in its
 * own temp folder, which the constructor creates and Dispose deletes.
 */
using System;
using System.IO;
using Ionic.Zip;
using Xunit;

public class ZipUtilTests : IDisposable
{
    /// <summary>
    /// The "N" format gives 32 hex digits with no dashes, so each instance gets a folder name of
    /// its own.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "ziputil-" + Guid.NewGuid().ToString("N"));

    public ZipUtilTests() => Directory.CreateDirectory(_dir);
    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public void ZipsTwoFilesAndUnzipsThem()
    {
        var a = Path.Combine(_dir, "a.txt");
        var b = Path.Combine(_dir, "b.txt");
        File.WriteAllText(a, "first");
        File.WriteAllText(b, "second");
        // Nothing creates the "out" folder, so the test passes only if Zip makes the archive's
        // parent folder.
        var zip = Path.Combine(_dir, "out", "pack.zip");

        ZipUtil.Zip(zip, a, b);
        ZipUtil.Unzip(zip, Path.Combine(_dir, "unpacked"));

        Assert.Equal("first", File.ReadAllText(Path.Combine(_dir, "unpacked", "a.txt")));
        Assert.Equal("second", File.ReadAllText(Path.Combine(_dir, "unpacked", "b.txt")));
    }

    [Fact]
    public void ArchiveWithAnEntryOutsideTheTargetExtractsNothing()
    {
        var zip = Path.Combine(_dir, "evil.zip");
        using (var z = new ZipFile())
        {
            z.AddEntry("good.txt", "fine");
            z.AddEntry("../escaped.txt", "bad");
            z.Save(zip);
        }
        var target = Path.Combine(_dir, "target");

        Assert.Throws<IOException>(() => ZipUtil.Unzip(zip, target));

        // good.txt comes before the escaping entry, so its absence shows that the whole archive is
        // checked before anything is written.
        Assert.False(File.Exists(Path.Combine(target, "good.txt")));
        Assert.False(File.Exists(Path.Combine(_dir, "escaped.txt")));
    }
}

public class KeySetTests
{
    [Fact]
    public void ParsesWhatItWrites()
    {
        var keys = new KeySet();
        // A Cyrillic value and a negative integer test that ToString and Parse keep non-ASCII text
        // and signs.
        keys.Set("Name", "Мир");
        keys.SetInt("Seed", -42);
        keys.SetFloat("Time", 12.5f);
        keys.SetBool("Caves", true);

        var back = KeySet.Parse(keys.ToString());

        Assert.Equal("Мир", back.Get("Name"));
        Assert.Equal(-42, back.GetInt("Seed"));
        Assert.Equal(12.5f, back.GetFloat("Time"));
        Assert.True(back.GetBool("Caves"));
        Assert.False(back.HasKey("Missing"));
    }
}
