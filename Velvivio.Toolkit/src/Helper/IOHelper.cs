using System;
using System.IO;

namespace Velvivio.Toolkit.Helper
{
    /// <summary>
    /// File and folder work on plain path strings. Each method can be called as IOHelper.X(path)
    /// or as path.X().
    /// </summary>
    public static class IOHelper
    {
        public static bool IsFileExists(this string path) => File.Exists(path);

        public static bool IsDirectoryExists(this string path) => Directory.Exists(path);

        /// <summary>
        /// Creates missing parent folders too; an existing folder is left as it is.
        /// </summary>
        public static void CreateDirectory(this string path) => Directory.CreateDirectory(path);

        /// <summary>
        /// Removes the folder with everything in it. A missing folder is not an error.
        /// </summary>
        public static void DeleteDirectory(this string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// A missing file is not an error.
        /// </summary>
        public static void DeleteFile(this string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Replaces the file with the whole content of the stream, from its start when the stream
        /// can seek. The stream is read to its end but not closed.
        /// </summary>
        public static void WriteFile(this string path, Stream stream)
        {
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }

            using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                stream.CopyTo(fileStream);
            }
        }

        public static void WriteFile(this string path, byte[] content) => File.WriteAllBytes(path, content);

        public static byte[] GetFileBytes(this string path) => File.ReadAllBytes(path);

        /// <summary>
        /// Opens the file for reading while other writers, such as the SQLite connection, keep it
        /// open. The caller disposes the stream.
        /// </summary>
        public static Stream OpenFile(this string path) => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

        /// <summary>
        /// Size in bytes, or -1 when the file is missing or cannot be read.
        /// </summary>
        public static long GetFileSize(this string path)
        {
            try
            {
                var fileInfo = new FileInfo(path);

                return fileInfo.Exists ? fileInfo.Length : -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Lowercase with its leading dot, e.g. ".jpg" for "IMG_01.JPG", as FileTypeHelper.ToEnum
        /// expects; empty when the name has no extension.
        /// </summary>
        public static string GetExtension(this string path) => (Path.GetExtension(path) ?? string.Empty).ToLowerInvariant();

        public static string GetFileName(this string path) => Path.GetFileName(path);

        public static string GetFileNameWithoutExtension(this string path) => Path.GetFileNameWithoutExtension(path);
    }
}
