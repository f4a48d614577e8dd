using System.IO;

namespace SolnoRix.Utility
{
    public static class FileUtility
    {
        public static string GetSafeFileName(string name)
        {
            return Replace(name, Path.GetInvalidFileNameChars());
        }

        /// <summary>
        /// Lower case, so that names differing only in case (email addresses) share one folder
        /// on a case-sensitive file system too.
        /// </summary>
        public static string GetSafeFolderName(string name)
        {
            return Replace(Replace(name.ToLowerInvariant(), Path.GetInvalidPathChars()), new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' });
        }

        /// <summary>
        /// Appends the data to the end of the file, creating it when missing, and returns the new length.
        /// </summary>
        public static long AppendFileData(FileInfo file, byte[] data)
        {
            using (var stream = new FileStream(file.FullName, FileMode.Append, FileAccess.Write))
            {
                stream.Write(data, 0, data.Length);
                return stream.Length;
            }
        }

        private static string Replace(string name, char[] invalidChars)
        {
            foreach (var c in invalidChars)
            {
                name = name.Replace(c, '_');
            }
            return name;
        }
    }
}
