/*
 * Unpacks a zip archive into a folder and packs files into a new archive, using Ionic.Zip. Unzip
 * checks every entry's resolved path first, so one entry pointing outside the folder aborts the
 * call before anything is extracted.
 */
using System;
using System.IO;
using Ionic.Zip;

public class ZipUtil {
    public static void Unzip(string zipFilePath, string location) {
        Directory.CreateDirectory(location);
        using (ZipFile zipFile = ZipFile.Read(zipFilePath)) {
            string basePath = Path.GetFullPath(location);
            // Trimming and then adding one separator makes the prefix exact: root C:\out gives
            // C:\out\, so C:\outside\x fails the StartsWith test.
            string rootPath = basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string prefix = rootPath + Path.DirectorySeparatorChar;
            foreach (ZipEntry entry in zipFile) {
                string targetPath = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
                string trimmedTarget = targetPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                // An entry resolving to the root itself, such as "./", passes through the equality
                // test.
                if (!string.Equals(trimmedTarget, rootPath, StringComparison.Ordinal)
                    && !targetPath.StartsWith(prefix, StringComparison.Ordinal)) {
                    throw new IOException("Archive entry '" + entry.FileName + "' would be extracted outside of '" + location + "'.");
                }
            }
            // Existing files at the target are overwritten without prompting.
            zipFile.ExtractAll(location, ExtractExistingFileAction.OverwriteSilently);
        }
    }
    
    public static void Zip(string zipFileName, params string[] files) {
        string directory = Path.GetDirectoryName(zipFileName);
        if (!string.IsNullOrEmpty(directory)) {
            Directory.CreateDirectory(directory);
        }
        using (ZipFile zipFile = new ZipFile())
        {
            foreach (var file in files) {
                // The empty archive path puts each file at the archive root and drops its folders.
                zipFile.AddFile(file, "");
            }
            zipFile.Save(zipFileName);
        }
    }
}
