/*
 * Finds running processes under the two names in ProcessNames and keeps only those whose main
 * module's file version info has a non-empty product name starting with one of the two product
 * prefixes and a company name starting with the company prefix checked in the filter. Candidates
 * that fail the check are disposed at once, and the kept ones are returned to the caller.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace AutomationMachine.Data
{
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public static class AMUtils
    {
        private static readonly string[] ProcessNames =
            {
                "Automation Machine",
                "EnvironmentManager"
            };

        /// <summary>
        /// Gets the Automation Machine Processes
        /// </summary>
        /// <returns></returns>
        public static Process[] GetAutomationMachineProcesses()
        {
            var processes = new List<Process>();
            foreach (string processName in ProcessNames)
            {
                // An empty array for a name adds nothing, so the result is empty when neither
                // process is running.
                var arrProcesses = Process.GetProcessesByName(processName);
                // A process whose main module cannot be read (another user's, or of another
                // bitness) cannot be checked and is left out.
                processes.AddRange(
                    arrProcesses.Where(p => { try { return !string.IsNullOrEmpty(p.MainModule.FileVersionInfo.ProductName) && !string.IsNullOrEmpty(p.MainModule.FileVersionInfo.CompanyName) && (p.MainModule.FileVersionInfo.ProductName.StartsWith("Automation Machine") || p.MainModule.FileVersionInfo.ProductName.StartsWith("Login AM")) && p.MainModule.FileVersionInfo.CompanyName.StartsWith("Login"); } catch (Win32Exception) { return false; } }));
                // Only the candidates from this name that failed the filter are disposed, matched
                // by reference against the kept list.
                foreach (var process in arrProcesses.Except(processes))
                    process.Dispose();
            }
            // The returned Process objects stay open, and the caller owns their disposal.
            return processes.ToArray();
        }


    }
}
