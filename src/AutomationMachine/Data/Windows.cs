using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Principal;
using System.ServiceProcess;
using AutomationMachine.Data.Exceptions;

namespace AutomationMachine.Data
{
    public static class Windows
    {
        #region Membes
        /// <summary>
        /// Gets the accounts username of the current user.
        /// </summary>
        /// <returns>Name of user</returns>
        public static string GetCurrentUser()
        {
            // The identity is disposed after use, so only its Name string leaves the method.
            using (var identity = WindowsIdentity.GetCurrent())
            {
                if (identity == null)
                {
                    return Environment.UserName;
                }

                return identity.Name;
            }
        }

        /// <summary>
        /// Checks if the current user is part of a specific group.
        /// </summary>
        /// <param name="groupName">Name of the user group.</param>
        /// <returns>True if the user is part of the specified group.</returns>
        public static bool IsCurrentUserInRole(string groupName)
        {
            // Any failure, such as an unresolvable group name, is reported as false.
            try
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    if (identity != null)
                    {
                        var principal = new WindowsPrincipal(identity);
                        return principal.IsInRole(groupName);
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Kills all processes that are using or preventing the temp path to be cleaned.
        /// </summary>
        /// <param name="processes">Collection of processes that are known to use the temporary folder path.</param>
        public static void KillProcesses(IEnumerable<Process> processes)
        {
            // Processes that have already exited throw InvalidOperationException, and those are
            // ignored. Other errors, such as access denied, still propagate.
            foreach (var process in processes)
            {
                try
                {
                    process.Kill();
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        public static void CheckCurrentComputerNameValidity()
        {
            // Names over 15 characters are rejected; exactly 15 passes.
            if (Environment.MachineName.Length > 15)
            {
                throw new ComputerNameInvalidException("Current machine name is too long, consider shortening it to less than 15 characters.");
            }
        }
        #endregion
    }
}
