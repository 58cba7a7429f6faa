using System.IO;
using System.IO.Compression;

namespace PatchWizard.Data
{
    static class Extenstions
    {
        /// <summary>
        /// extract a zip entry into destination 
        /// </summary>
        /// <param name="entry">zip file entry/param>
        /// <param name="destination">target destination</param>
        /// <param name="overwrite">overwrite existing files</param>
        public static void Extract(this ZipArchiveEntry entry, string destination, bool overwrite = false)
        {

            // Zip directory entries have a full name ending in "/"; they carry no data, so only
            // the folder is created and ExtractToFile is never called on them.
            if (entry.FullName.EndsWith("/"))
            {
                if (!Directory.Exists(destination))
                    Directory.CreateDirectory(destination);
            }
            else
            {
                // Without overwrite an existing file is left untouched and silently skipped rather
                // than raising an IOException.
                if(overwrite)
                    entry.ExtractToFile(destination, true);
                else if (!File.Exists(destination))
                    entry.ExtractToFile(destination);
            }
        }
    }
}
