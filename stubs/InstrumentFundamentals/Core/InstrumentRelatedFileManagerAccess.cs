// Stand-in of the host framework: registers files an instrument refers to, resolving relative paths.
using System.IO;

namespace torneTec.Visualization
{
    public static class InstrumentRelatedFileManagerAccess
    {
        // Directory that relative paths are resolved against when the client gives none.
        public static string RootDirectory { get; set; }

        public static void Register(ref string path)
        {
            Register(ref path, null);
        }

        public static void Register(ref string path, object client)
        {
            IEnvironmentInfo environment = client as IEnvironmentInfo;
            string root = environment != null ? environment.WorkingRoot : RootDirectory;
            if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(root) && !Path.IsPathRooted(path))
            {
                path = Path.GetFullPath(Path.Combine(root, path));
            }
        }
    }
}
