using System.IO;

namespace AutomationMachine.Data
{
    public static class AmTemp
    {
        /// <summary>
        /// Folder that will be used to write all AM temporary files
        /// </summary>
        private static string TempFolderName = "AM.tmp";

        /// <summary>
        /// Get the directory for temporary file
        /// </summary>
        /// <returns></returns>
        public static string GetTempPath()
        {
            // The folder may not exist yet; only NewTempFile and NewTempZipFile create it.
            return Path.Combine(Path.GetTempPath(), TempFolderName);
        }

        /// <summary>
        /// Get a path inside the temporary directory
        /// </summary>
        /// <param name="subpath"></param>
        /// <returns></returns>
        public static string GetTempPath(string subpath)
        {
            return Path.Combine(GetTempPath(), subpath);
        }

        /// <summary>
        /// Ensure the temporary directory is created
        /// </summary>
        private static void EnsureCreated()
        {
            var path = GetTempPath();
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Get a new temporary file name
        /// </summary>
        /// <param name="name">(Optional) A name to use for the temp file. The full path is returned regardless</param>
        /// <returns></returns>
        public static string NewTempFile(string name = "")
        {
            EnsureCreated();

            var fileName = name;
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = System.Guid.NewGuid().ToString();
            }

            // Only a path is returned and no file is created.
            return Path.Combine(GetTempPath(), fileName);
        }

        /// <summary>
        /// Get a new temporary file name
        /// </summary>
        /// <param name="name">(Optional) A name to use for the temp file. The full path is returned regardless</param>
        /// <returns></returns>
        public static string NewTempZipFile(string name = "")
        {
            // The .zip suffix is added after the name, so a name already ending in .zip gets a
            // second extension.
            return $"{NewTempFile(name)}.zip";
        }

        /// <summary>
        /// Get the fully qualified path for the given file name
        /// </summary>
        /// <param name="tempFileName"></param>
        /// <returns></returns>
        public static string GetTempFilePath(string tempFileName)
        {
            return Path.Combine(GetTempPath(), tempFileName);
        }

        /// <summary>
        /// Delete temporary file
        /// </summary>
        public static void DeleteTempFile(string tempFileName)
        {
            // The name is resolved inside the temp folder and deleting a file that is not there
            // does nothing.
            var path = Path.Combine(GetTempPath(), tempFileName);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Delete the given directory if it exists
        /// </summary>
        public static void DeleteDirectory(string fullPathToDirectory, bool recursive = true)
        {
            // A missing directory is not an error; recursive is on by default, so its contents are
            // deleted as well.
            if (Directory.Exists(fullPathToDirectory))
            {
                Directory.Delete(fullPathToDirectory, recursive);
            }
        }
    }
}
