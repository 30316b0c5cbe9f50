using System.IO;

namespace ZALRIRO.Common.Utils
{
    /// <summary>
    /// File system helpers: temporary folders and file names that do not exist yet.
    /// </summary>
    public static class IOHelper
    {
        /// <summary>
        /// The user's temporary folder, or its sub-folder appName, created when missing.
        /// </summary>
        public static string GetTempPath(string appName = null)
        {
            var path = Path.GetTempPath();
            if (!string.IsNullOrEmpty(appName))
            {
                path = Path.Combine(path, appName);
            }
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Returns filePath when neither a file nor a folder has that name; otherwise the first
        /// free "name (2).ext", "name (3).ext", ... in the same folder.
        /// </summary>
        public static string MakeUnique(string filePath)
        {
            if (!File.Exists(filePath) && !Directory.Exists(filePath))
            {
                return filePath;
            }

            var folder = Path.GetDirectoryName(filePath) ?? string.Empty;
            var name = Path.GetFileNameWithoutExtension(filePath);
            var extension = Path.GetExtension(filePath);
            for (var i = 2; ; i++)
            {
                var candidate = Path.Combine(folder, $"{name} ({i}){extension}");
                if (!File.Exists(candidate) && !Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
        }
    }
}
