// Stand-in of the host framework: path helper used when instrument-related file paths are saved.
using System;
using System.IO;

namespace torneTec.Common
{
    public static class PathConversionHelper
    {
        public static string GetPathForSaving(string workingRoot, string path)
        {
            if (String.IsNullOrEmpty(workingRoot) || String.IsNullOrEmpty(path) || !Path.IsPathRooted(path))
            {
                return path;
            }
            string root = Path.GetFullPath(workingRoot);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            if (full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                return full.Substring(root.Length);
            }
            return path;
        }
    }
}
