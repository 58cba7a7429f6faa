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
                // GDI+ reads from the stream for the image's lifetime, so the image gets a copy in
                // memory that stays open after the file is closed.
                var memoryStream = new MemoryStream();
                imgSream.CopyTo(memoryStream);
                return Image.FromStream(memoryStream);
            }
        }
    }
}
