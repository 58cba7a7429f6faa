using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace PatchWizard.Data
{
    public static class WebPortalVersionResolver
    {
        /// <summary>
        /// Get the version of web portal files from the specified folder.
        /// </summary>
        /// <param name="share">
        /// The base folder for the web server. ie: AppMgr, AM_Test, etc.
        /// </param>
        /// <returns>
        /// A <see cref="Version"/> that specifies the web service file version.
        /// </returns>
        public static Version FromShare(string share)
        {
            var version = new Version(0, 0, 0, 0);

            var webDirectory = String.Format(@"{0}\Web", share);
            // A share without a Web subfolder has no portal installed.
            if (!Directory.Exists(webDirectory))
                return version;

            try
            {
                string webservicefile = Path.Combine(webDirectory, "AM.Web") + ".exe";
                var webserviceinfo = FileVersionInfo.GetVersionInfo(webservicefile);
                // Throws if the file is missing or FileVersion is null or not a dotted number; the
                // catch below then keeps 0.0.0.0.
                version = new Version(webserviceinfo.FileVersion);
            }
            catch (Exception)
            {
                //Ignore attempts to find and use a web service file that doesn't exist.
            }

            return version;
        }

        private static string TransformNonCompleteVersionNumber(string nonCompleteVersion)
        {
            var di = new DirectoryInfo(nonCompleteVersion);
            var directoryName = di.Name;

            // Counts dot-separated parts, so "5.2.1" gives 3.
            int elements = directoryName.Split('.').Count();

            if (elements == 3)
            {
                directoryName = string.Format("0.{0}", directoryName);
            }

            return directoryName;
        }
    }
}
