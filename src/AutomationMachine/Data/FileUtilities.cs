using System.IO;

namespace AutomationMachine.Data
{
    public static class FileUtilities
    {
        public static string CreateTemporaryFileFromByteArray(string temporaryFileName, byte[] byteArray)
        {
            //write file to temporary location
            var temporaryFile = Path.Combine(Path.GetTempPath(), temporaryFileName);
            File.WriteAllBytes(temporaryFile, byteArray);
            return temporaryFile;
        }

        public static void DeleteFile(string filePath)
        {
            var file = new FileInfo(filePath);

            file.Delete();
        }

        /// <summary>
        /// Copies file to target dir. Overwrites already existing one.
        /// </summary>
        /// <param name="pathToFile">File to copy</param>
        /// <param name="targetDir">Directory to copy to</param>
        public static void CopyFile(string pathToFile, string targetDir)
        {
            var fileName = Path.GetFileName(pathToFile);
            // A path without a file name part gives an empty name rather than null, so the copy is
            // still attempted.
            if (fileName != null)
            {
                var destFile = Path.Combine(targetDir, fileName);
                File.Copy(pathToFile, destFile, true);
            }
        }
    }
}
