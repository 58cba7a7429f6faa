using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace AutomationMachine.Data
{
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local")]
    public static class AMString
    {
        private const int MaximumSingleLineLength = 100;

        /// <summary>
        /// Takes a string of "any" length and formats it using proper spacing to keep it under a certain number of potentially non-whitespace characters per line.
        /// </summary>
        /// <param name="text">The string to break if it's too long</param>
        /// <param name="maximumLineLength">The maximum number of characters per line</param>
        /// <returns>A formatted string to display on a single line that is readable at a minimum width</returns>
        public static string BreakLongString(string text, int maximumLineLength = MaximumSingleLineLength)
        {
            // Null and empty input both give an empty string.
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            // A text exactly maximumLineLength long still goes through the loop, though it ends up
            // unchanged.
            if (text.Length < maximumLineLength)
                return text;

            var output = new StringBuilder();
            var charactersOnLine = 0;

            for (var i = 0; i < text.Length; i++)
            {
                // Breaks only at whitespace once the limit is reached, so a word longer than the
                // limit is never split and a line can exceed it.
                if (charactersOnLine >= maximumLineLength && char.IsWhiteSpace(text[i]))
                {
                    output.Append(Environment.NewLine);
                    charactersOnLine = 0;
                }

                if (charactersOnLine == 0)
                {
                    // Leading whitespace on each new line, and at the start of the text, is
                    // dropped.
                    while (i < text.Length && char.IsWhiteSpace(text[i]))
                        i++;
                }

                if (i < text.Length)
                {
                    output.Append(text[i]);
                }

                charactersOnLine++;
            }

            return output.ToString();
        }

        /// <summary>
        /// Uses 1024-based units. Example: 1536 bytes is at least 0x400, gives 1536/1024 and prints
        /// "1.5 KB".
        /// </summary>
        public static string GetSizeReadable(long bytes)
        {
            string minus = (bytes < 0 ? "-" : "");

            // A negative value is made positive here, so the thresholds below compare its size.
            bytes = Math.Abs(bytes);
            double readable = bytes;

            string ext;
            if (bytes >= 0x1000000000000000) // Exabyte
            {
                ext = "EB";
                // Each unit shifts by ten bits less than its own power, and the last division by
                // 1024 keeps two decimals. For example 3 GB shifted by 20 gives 3072, and 3072 /
                // 1024 gives 3.
                readable = (bytes >> 50);
            }
            else if (bytes >= 0x4000000000000) // Petabyte
            {
                ext = "PB";
                readable = (bytes >> 40);
            }
            else if (bytes >= 0x10000000000) // Terabyte
            {
                ext = "TB";
                readable = (bytes >> 30);
            }
            else if (bytes >= 0x40000000) // Gigabyte
            {
                ext = "GB";
                readable = (bytes >> 20);
            }
            else if (bytes >= 0x100000) // Megabyte
            {
                ext = "MB";
                readable = (bytes >> 10);
            }
            else if (bytes >= 0x400) // Kilobyte
            {
                ext = "KB";
                readable = bytes;
            }
            else
            {
                return bytes.ToString(minus + "0 B"); // Byte
            }

            readable = (readable / 1024);
            return minus + readable.ToString("0.## ") + ext;
        }
    }
}
