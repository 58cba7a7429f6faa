/*
 * Runs a fixed sequence of AutomationMachine.Data calls on the one folder given as an argument and
 * prints each result. The list from GetDirectoryFilesMetaData is read once and reused by the name
 * search, the one-per-extension pass and the clone check. The program then creates and removes a
 * temporary file, prints the registry-based paths, strips namespaces from every XML file below the
 * folder and checks the computer name. It ends by tailing the folder's logs for a fixed time. With
 * no argument, args[0] throws before anything is printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using AutomationMachine.Data;
using AutomationMachine.Data.Exceptions;

namespace DataLibrary
{
    /// <summary>
    /// Uses the AutomationMachine.Data library the way a caller would, on the folder given as the
    /// one argument, and prints each result on its own line.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// How long the main thread sleeps between starting and stopping the log tail.
        /// </summary>
        private static readonly TimeSpan TailTime = TimeSpan.FromSeconds(8);

        private static void Main(string[] args)
        {
            // GetDirectoryFilesMetaData cuts the folder's path off each file's full path, so the
            // folder is given as a full path without a trailing separator.
            var folder = Path.GetFullPath(args[0]).TrimEnd(Path.DirectorySeparatorChar);

            Console.WriteLine($"Size: {AMString.GetSizeReadable(DirectoryUtilities.GetDirectorySize(folder))}");
            // Each entry is a tuple: Item1 is the file's path and Item3 is its size in bytes,
            // which is what the loop below prints.
            var files = DirectoryUtilities.GetDirectoryFilesMetaData(folder);
            foreach (var file in files)
            {
                Console.WriteLine($"File: {file.Item1} {file.Item3} bytes");
            }

            // First throws InvalidOperationException when the listing yields no entries.
            // GetFileName keeps only the last segment of Item1.
            var name = Path.GetFileName(files.First().Item1);
            // The predicate tells GetAvailableName whether a candidate is taken. Both a file and a
            // subfolder of that name in the folder count as taken.
            var freeName = Naming.GetAvailableName(name, n => File.Exists(Path.Combine(folder, n)) || Directory.Exists(Path.Combine(folder, n)));
            Console.WriteLine($"Free name for {name}: {freeName}");

            // DistinctBy keeps the first file of each extension, in listing order. All files
            // without an extension form one group.
            foreach (var file in files.DistinctBy(f => Path.GetExtension(f.Item1)))
            {
                Console.WriteLine($"One per extension: {file.Item1}");
            }

            // Only the folder's own name is parsed, not its full path.
            Console.WriteLine($"Guid of the folder's name: {Path.GetFileName(folder).ParseGuid()}");

            var tempFile = AmTemp.NewTempFile();
            File.WriteAllText(tempFile, "temporary");
            Console.WriteLine($"Temporary file: {tempFile} exists {File.Exists(tempFile)}");
            // DeleteTempFile is given only the file name, not the full path returned above. The
            // next line checks the full path.
            AmTemp.DeleteTempFile(Path.GetFileName(tempFile));
            Console.WriteLine($"Temporary file removed: {!File.Exists(tempFile)}");

            Console.WriteLine($"Central path: {Registry.GetCentralPath()}");
            Console.WriteLine($"Database path: {DataFilePath.GetServersidePathToDb("UsageReporting.db")}");
            // Registry.GetValue returns the given default, null here, when the value is missing,
            // so the file-service URL is only asked for when ServiceBaseAddress is present.
            if (Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\Automation Machine", "ServiceBaseAddress", null) != null)
            {
                Console.WriteLine($"File service: {ServiceUrl.GetFileServiceUrl()}");
            }

            foreach (var xmlFile in Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories))
            {
                // Subfolders are searched too. A malformed XML file makes Load throw and ends the
                // program. DisableFormatting prints each document on one line.
                Console.WriteLine($"Without namespaces: {XDocument.Load(xmlFile).RemoveAllNamespaces().ToString(SaveOptions.DisableFormatting)}");
            }

            // The cast only works when the clone is the same list type. Tuple compares by value,
            // so SequenceEqual can be true while ReferenceEquals is false, which shows the clone
            // is a separate list.
            var clone = (List<Tuple<string, DateTime, long>>)ObjectCloner.Clone(files);
            Console.WriteLine($"Clone: {clone.Count} files, equal {clone.SequenceEqual(files)}, same object {ReferenceEquals(clone, files)}");

            try
            {
                // Only ComputerNameInvalidException is caught here; any other exception ends the
                // program.
                Windows.CheckCurrentComputerNameValidity();
                Console.WriteLine($"Computer name {Environment.MachineName} is valid");
            }
            catch (ComputerNameInvalidException e)
            {
                Console.WriteLine($"Computer name {Environment.MachineName} is invalid: {e.Message}");
            }

            Console.WriteLine($"Tailing the logs for {TailTime.TotalSeconds} seconds");
            // The callback prints each reported line with its file name and ignores the prepend
            // flag.
            var tail = new LogTail(folder, (fileName, lines, prepend) =>
            {
                foreach (var line in lines)
                {
                    Console.WriteLine($"Log {fileName}: {line}");
                }
            });
            // Start, Stop and Dispose run in that order. The tail reports through the callback
            // while the main thread sleeps.
            tail.Start();
            Thread.Sleep(TailTime);
            tail.Stop();
            tail.Dispose();
        }
    }
}
