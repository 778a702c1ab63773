using System;
using System.IO;

namespace BelleLix.Utilities
{
    /// <summary>
    /// The program's folders and fixed files; a folder is created when it is first asked for.
    /// </summary>
    public static class PathConstants
    {
        internal static string ApplicationDataPath
        {
            get { return Folder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BelleLix")); }
        }

        /// <summary>
        /// Where downloaded product models (.fpmf) are kept.
        /// </summary>
        public static string ProductModelPath
        {
            get { return Folder(Path.Combine(ApplicationDataPath, "Models")); }
        }

        public static string MyDocumentsFolderPath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments); }
        }

        /// <summary>
        /// The design saved every few minutes, reopened after a crash.
        /// </summary>
        public static string RecoveryFileName
        {
            get { return Path.Combine(ApplicationDataPath, "recovery.mh3d"); }
        }

        internal static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class AppFolders
    {
        /// <summary>
        /// The program's folder for temporary files.
        /// </summary>
        public static string Temp
        {
            get { return PathConstants.Folder(Path.Combine(Path.GetTempPath(), "BelleLix")); }
        }

        /// <summary>
        /// The same folder as Temp.
        /// </summary>
        public static string Temporary
        {
            get { return Temp; }
        }
    }

    public static class FileHelper
    {
        /// <summary>
        /// A new file name, not yet used, in the given folder.
        /// </summary>
        public static string GetRandomFileNameIn(string folder)
        {
            string path;
            do
            {
                path = Path.Combine(folder, Path.GetRandomFileName());
            }
            while (File.Exists(path));
            return path;
        }
    }

    /// <summary>
    /// The identity of this installation, made once and then kept.
    /// </summary>
    public static class AppGuid
    {
        public static string GetOrCreateAppGuid()
        {
            string file = Path.Combine(PathConstants.ApplicationDataPath, "app.guid");
            Guid guid;
            if (File.Exists(file) && Guid.TryParse(File.ReadAllText(file).Trim(), out guid))
            {
                return guid.ToString();
            }

            string created = Guid.NewGuid().ToString();
            File.WriteAllText(file, created);
            return created;
        }
    }
}
