using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace AutomationMachine.Data
{
    public class DirectoryUtilities
    {
        /// <summary>
        /// Provides a total size of all files in a directory and it's subdirectory
        /// </summary>
        /// <param name="directoryPath">Path to directory</param>
        /// <returns></returns>
        public static long GetDirectorySize(string directoryPath)
        {
            // Counts files in every subdirectory; a directory that cannot be read makes the call
            // throw.
            return Directory.GetFiles(directoryPath, "*.*", SearchOption.AllDirectories)
                .Select(name => new FileInfo(name))
                .Select(info => info.Length)
                .Sum();
        }


        /// <summary>
        /// Strips off the trailing guid GUID from the file
        /// That is used when getting files from Elements/Plugins.
        /// We need to get rid of it so we can pass the file name to things like Void Paste to Clipboard.
        /// </summary>
        /// <param name="originalFilePath"></param>
        /// <returns></returns>
        public static string GetFilePathWithStrippedTrailingGuid(string originalFilePath)
        {
            var filename = Path.GetFileNameWithoutExtension(originalFilePath);
            var extension = Path.GetExtension(originalFilePath);

            // File guid always follows after "." 
            var fileNameSplitByDot = filename.Split('.').Last();

            Guid parsedGuid;
            // A name that is only a GUID has no dot before it and is kept whole.
            if (filename.Contains(".") && Guid.TryParse(fileNameSplitByDot, out parsedGuid))
            {
                //replace the filename - clear the guid parts of it.
                filename = filename.Replace(fileNameSplitByDot, "");
                // Drops the dot that stood before the GUID. Example: "report.<guid>" becomes
                // "report".
                filename = filename.Remove(filename.Length - 1);                
            }

            var tempFilePath = $"{Path.Combine(Path.GetTempPath(), filename)}{extension}";
            // The copy goes to the system temp folder and overwrites any file there with the same
            // name.
            File.Copy(originalFilePath, tempFilePath, true);
            return tempFilePath;
        }

        /// <summary>
        /// Gets all xml files in a directory that have a .xml extension and names with a guid
        /// </summary>
        /// <param name="directory">Directory to search</param>
        /// <returns></returns>
        public static string[] GetElementXmlFiles(string directory)
        {
            //matches xxxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx.xml where x is a valid hexdigit character or '-'
            string guidPattern = @"^[a-z0-9]{8}-[a-z0-9]{4}-[a-z0-9]{4}-[a-z0-9]{4}-[a-z0-9]{12}\.(xml)$";

            string[] allFiles = Directory.GetFiles(directory, "*.xml");

            return allFiles.Where(fn =>
                  {
                      // The name is taken after the last backslash, so the paths are expected to
                      // use Windows separators.
                      var name = fn.Substring(fn.LastIndexOf("\\") + 1);
                      return Regex.IsMatch(name, guidPattern);
                  }).ToArray();
        }

        /// <summary>
        /// Gets a list of directories *that look like guids* in this directory
        /// </summary>
        /// <param name="directory">Path to directory</param>
        /// <returns></returns>
        public static string[] GetElementDirectories(string directory)
        {
            //matches xxxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx where x is a valid hexdigit character or '-'
            const string guidPattern = @"^[a-z0-9]{8}-[a-z0-9]{4}-[a-z0-9]{4}-[a-z0-9]{4}-[a-z0-9]{12}$";
            var subDirs = Directory.GetDirectories(directory);
            return subDirs.Where(fn =>
            {
                var name = fn.Substring(fn.LastIndexOf("\\") + 1);
                return Regex.IsMatch(name, guidPattern);
            }).ToArray();
        }


        /// <summary>
        /// Gets all the metadata of the files currently in a directory.
        /// </summary>
        /// <param name="directoryPath"></param>
        /// <returns>List of files with paths relative to the directory path, date modified, and file size.</returns>
        public static List<Tuple<string, DateTime, long>> GetDirectoryFilesMetaData(string directoryPath)
        {
            var allFiles = Directory.GetFiles(directoryPath, "*", SearchOption.AllDirectories);
            var filesMetaData = new List<Tuple<string, DateTime, long>>(allFiles.Length);

            foreach (var filePath in allFiles)
            {
                var fileInfo = new FileInfo(filePath);

                var dateModified = fileInfo.LastWriteTimeUtc;
                var fileSize = fileInfo.Length;

                if (fileInfo.DirectoryName == null)
                {
                    throw new DirectoryNotFoundException($"Can't find file with path {filePath}");
                }

                // The relative path is that of the file. It assumes directoryPath has no trailing
                // separator and is written exactly as the enumerated paths are.
                var relativePath = fileInfo.FullName.Substring(directoryPath.Length);

                filesMetaData.Add(new Tuple<string, DateTime, long>(relativePath, dateModified, fileSize));
            }

            // Sorted by relative path so two listings can be compared in order.
            return filesMetaData.OrderBy(t => t.Item1).ToList();
        }

        /// <summary>
        /// Ensures the directory is created if it is not yet exists
        /// </summary>
        /// <param name="directoryPath"></param>
        public static void EnsureDirectoryCreated(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }

        /// <summary>
        /// Checks if directory exists on disk
        /// </summary>
        /// <param name="pathToDirectory"></param>
        /// <returns></returns>
        public static bool DoesDirectoryExist(string pathToDirectory)
        {
            return Directory.Exists(pathToDirectory);
        }

        public static string[] GetDirectoryFiles(string pathToDirectory)
        {
            return Directory.GetFiles(pathToDirectory);
        }
    }
}
