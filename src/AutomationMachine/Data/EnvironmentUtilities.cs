/*
 * Reads the Version element under the root of an environment's config\Environment.xml below the
 * central path and returns it as a Version, or 0.0 when the root or element is missing or its text
 * does not parse.
 */
using System;
using System.Xml.Linq;

namespace AutomationMachine.Data
{
    public class EnvironmentUtilities
    {
        /// <summary>
        /// Gets the version of the given member environment
        /// </summary>
        /// <param name="environmentId"></param>
        /// <returns></returns>
        public static Version GetEnvironmentVersion(Guid environmentId)
        {
            // The load sits outside the try, so a missing or malformed file throws to the caller.
            var xmlDocument = XDocument.Load($@"{Registry.GetCentralPath()}\{environmentId}\config\Environment.xml");
            var xRoot = xmlDocument.Root;

            var environmentVersion = new Version();

            if (xRoot != null)
            {
                var versionElement = xRoot.Element("Version");
                try
                {
                    if (versionElement != null)
                    {
                        // A value such as "abc" or "1" makes the constructor throw, and the catch
                        // keeps the 0.0 default.
                        environmentVersion = new Version(versionElement.Value);
                    }
                }
                catch (Exception)
                {

                }
            }


            return environmentVersion;
        }
        }
}
