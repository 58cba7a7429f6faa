using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace PatchWizard.Utilities
{
    static class SmbUtilities
    {
        private static readonly string[] AmExecutables = { "Automation Machine.exe", "EnvironmentManager.exe" };

        /// <summary>
        /// Lists who holds an Automation Machine program open over SMB: one entry per client
        /// computer and user, however many such files they hold.
        /// </summary>
        public static List<(string ClientComputerName, string ClientUserName)> GetAmSmbOpenedInstances()
        {
            using var searcher = new ManagementObjectSearcher(@"root\Microsoft\Windows\SMB", "SELECT * FROM MSFT_SmbOpenFile");
            using var files = searcher.Get();

            // Path is a Windows path, so the file name is what follows the last backslash.
            return files.Cast<ManagementBaseObject>()
                .Where(file => file["Path"] is string path && AmExecutables.Contains(path.Substring(path.LastIndexOf('\\') + 1), StringComparer.OrdinalIgnoreCase))
                .Select(file => ((string)file["ClientComputerName"], (string)file["ClientUserName"]))
                .Distinct()
                .ToList();
        }
    }
}
