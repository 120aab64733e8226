/*
 * Extracts the entries of a zip archive into a target folder. Folders are created as needed, and
 * existing files are overwritten. Before each file is written, its resolved path is checked
 * against the target folder, and an IOException is thrown when it falls outside.
 */
using System;
using System.IO.Compression;
using System.IO;

namespace TortaBex
{
    public class ZipHelper
    {
        public void Unzip(string zipFilePath, string extractPath)
        {
            // Creating the target first means an archive with no entries still leaves an empty
            // folder.
            if (!Directory.Exists(extractPath))
            {
                Directory.CreateDirectory(extractPath);
            }

            using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {                   
                    // Directory entries end in "/"; for "a/b/", GetDirectoryName of the combined
                    // path yields the folder ending in "a\b", which is then created.
                    if (entry.FullName.EndsWith("/"))
                    {
                        // 创建目录
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(extractPath, entry.FullName)));
                    }
                    else
                    {
                       // 防止 ZIP 路径遍历
                        string destinationPath = Path.GetFullPath(Path.Combine(extractPath, entry.FullName));
                        // 检查路径是否在目标目录内
                        if (!destinationPath.StartsWith(Path.GetFullPath(extractPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                        {
                            // Throwing ends the loop; files already extracted stay on disk.
                            throw new IOException("Trying to extract file outside of destination directory.");
                        }
                        // 解压文件
                        Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
                        // The overwrite flag replaces any existing file at the destination.
                        entry.ExtractToFile(destinationPath, true);
                    }
                }
            }
        }


    }
}
