using System;
using System.IO;
using System.IO.Compression;

namespace SOLLETRO.Utils
{
    /// <summary>
    /// Unpacks zip archives. Not a scene behaviour: its one instance always exists.
    /// </summary>
    public class ZipManager
    {
        public static readonly ZipManager instance = new ZipManager();

        /// <summary>
        /// Extracts every entry of the archive under destination, keeping the archive's folders
        /// and replacing existing files; calls fileWritten with each file's path, deletes the
        /// archive when deleteZip, then calls completed. All of it before returning.
        /// </summary>
        public void Exract(string zipPath, string destination, bool deleteZip, EventHandler completed, Action<string> fileWritten)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zipPath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string path = Path.Combine(destination, entry.FullName);
                    if (entry.Name.Length == 0)
                    {
                        Directory.CreateDirectory(path);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    entry.ExtractToFile(path, true);
                    fileWritten(path);
                }
            }
            if (deleteZip)
            {
                File.Delete(zipPath);
            }
            completed(this, EventArgs.Empty);
        }
    }
}
