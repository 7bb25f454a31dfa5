using System;
using System.IO;

namespace BellaTro.Infrastructure.FileOperation
{
    /// <summary>
    /// File name and file system helpers shared by the reader, the converter and the analysis.
    /// </summary>
    public static class FileManagementUtil
    {
        /// <summary>
        /// The extension without its dot, in lower case ("xlsx" for "dir/Book.XLSX").
        /// </summary>
        public static string GetFileExtension(string filename)
        {
            return Path.GetExtension(filename).TrimStart('.').ToLowerInvariant();
        }

        /// <summary>
        /// The path up to and including the dot before the extension, so that appending an
        /// extension setting ("xlsx") gives the same file with that extension.
        /// </summary>
        public static string GetFilenameWithoutExtension(string filename)
        {
            return filename.Substring(0, filename.Length - GetFileExtension(filename).Length);
        }

        public static void DeleteFile(string filename)
        {
            if (File.Exists(filename))
                File.Delete(filename);
        }

        /// <summary>
        /// The file's creation date. The index names a Windows shell detail column; this machine
        /// has no Windows shell, so the file system's creation time is read instead.
        /// </summary>
        public static DateTime ExtractFileDateProperty(string directory, string filename, int index)
        {
            return File.GetCreationTime(Path.Combine(directory, filename));
        }
    }
}
