using System.IO;
using System.IO.Compression;

namespace ABGeneral
{
    /// <summary>Folders of the service and zip archives of its files.</summary>
    public static class AbResourceUtility
    {
        /// <summary>The folder of the service for a kind of file (made when missing).</summary>
        public static string GetPath(AbFilePath path)
        {
            string folder = ABServer.FABUtilityService.GetServiceSubDirectoryPath(path);
            if (!string.IsNullOrWhiteSpace(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }

        /// <summary>A zip archive of the files (each under its own name), as bytes.</summary>
        public static byte[] CompressFiles(string[] files)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (string file in files ?? new string[0])
                    {
                        if (string.IsNullOrWhiteSpace(file) || !File.Exists(file)) continue;
                        zip.CreateEntryFromFile(file, Path.GetFileName(file), CompressionLevel.Optimal);
                    }
                }
                return ms.ToArray();
            }
        }

        /// <summary>Zips a folder into the file of the same name with ".zip" beside it; returns the zip's path.</summary>
        public static string GetCompressedDirectory(string directory)
        {
            string folder = directory.TrimEnd('\\', '/');
            string zipPath = folder + ".zip";
            if (File.Exists(zipPath))
            {
                File.Delete(zipPath);
            }
            ZipFile.CreateFromDirectory(folder, zipPath, CompressionLevel.Optimal, false);
            return zipPath;
        }
    }
}
