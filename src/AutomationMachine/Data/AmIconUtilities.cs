using System.Drawing;
using System.IO;

namespace AutomationMachine.Data
{
    public class AmIconUtilities
    {
        /// <summary>
        /// Returns null when the file does not exist.
        /// </summary>
        public static Image ExtracImageFromFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return null;
            }
            using (var imgSream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // The stream is closed on return while the image may still read from it, so
                // callers should keep this in mind before drawing the image.
                return Image.FromStream(imgSream);
            }
        }
    }
}
