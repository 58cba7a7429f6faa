/*
 * Reads Automation Machine settings from the HKLM product key and reports when any registry key,
 * local or remote, was last written. The value getters each read one fixed string value.
 * GetLastWriteTime splits a full key path into hive and subkey, opens the key through the remote
 * registry API, queries its metadata with the native RegQueryInfoKey, and uses only the last-write
 * timestamp from the result.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace AutomationMachine.Data
{
    public class Registry
    {
        /// <summary>
        /// Returns a Win32 error code, with 0 meaning success, and fills the counts and timestamp
        /// through its out parameters.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CallingConvention = CallingConvention.Winapi)]
        private static extern Int32 RegQueryInfoKey(UIntPtr hkey, out StringBuilder lpClass, ref UInt32 lpcbClass, IntPtr lpReserved, out UInt32 lpcSubKeys, out UInt32 lpcbMaxSubKeyLen,
            out UInt32 lpcbMaxClassLen, out UInt32 lpcValues, out UInt32 lpcbMaxValueNameLen, out UInt32 lpcbMaxValueLen, out UInt32 lpcbSecurityDescriptor, out Int64 lpftLastWriteTime);

        /// <summary>
        /// Holds every count that RegQueryInfoKey reports, although the methods here read only
        /// LastWriteTime from it.
        /// </summary>
        private struct RegistryKeyInfo
        {
            public UInt32 SubKeys { get; set; }
            public UInt32 MaxSubKeyLength { get; set; }
            public UInt32 MaxClassLength { get; set; }
            public UInt32 Values { get; set; }
            public UInt32 MaxValueNameLength { get; set; }
            public UInt32 MaxValueLength { get; set; }
            public UInt32 SecurityDescriptor { get; set; }
            public Int64 LastWriteTime { get; set; }
        }

        /// <summary>
        /// Predefined handle value of the hive that GetRegistryKeyInfo opens. Each thread has its
        /// own, so concurrent callers do not overwrite each other.
        /// </summary>
        [ThreadStatic]
        private static UIntPtr _hKey = new UIntPtr(0x80000002u);
        private static StringBuilder _classStr = new StringBuilder(255);
        /// <summary>
        /// 255 + 1 = 256. It is passed by reference as the size of the class-name buffer given to
        /// RegQueryInfoKey.
        /// </summary>
        private static UInt32 _classSize = (UInt32)(_classStr.Capacity + 1);

        /// <summary>
        /// Registry.GetValue returns null when the key is missing and the given empty string when
        /// only the value is missing, so this getter and the ones below return null or "". A value
        /// of a non-string kind, such as a DWORD, makes the cast throw InvalidCastException.
        /// </summary>
        public static string GetLocalPath()
        {
            return (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Automation Machine", "AMLocalPath", string.Empty);
        }

        public static string GetCentralPath()
        {
            return (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Automation Machine", "AMCentralPath", string.Empty);
        }

        public static string GetAMEnvironment()
        {
            return (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Automation Machine", "AMEnvironment", string.Empty);
        }

        public static string GetAMInstallPath()
        {
            return (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Automation Machine", "InstallPath", string.Empty);
        }
        public static string GetAMCollection()
        {
            return (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Automation Machine", "AMCollectionID", string.Empty);
        }

        /// <summary>
        /// The key is split at its first backslash, so "HKLM\Software\Automation Machine" gives the
        /// hive "HKLM" and the subkey "Software\Automation Machine". Hive names match either the
        /// long or the short form, ignoring case. A path with no backslash has no second part, and
        /// indexing it throws after the base key has been opened.
        /// </summary>
        private static RegistryKeyInfo GetRegistryKeyInfo(string fullKey, string machineName)
        {
            // Split full key
            var keyParts = fullKey.Split(new[] { '\\' }, 2);

            // Open HKEY
            if (string.Equals(keyParts[0], "HKEY_LOCAL_MACHINE", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(keyParts[0], "HKLM", StringComparison.OrdinalIgnoreCase))
            {
                // These are the Windows predefined hive handles, such as 0x80000002 for
                // HKEY_LOCAL_MACHINE. RegistryHive uses the same numbers, which is what lets the
                // later cast turn the handle into a hive.
                _hKey = new UIntPtr(0x80000002u);
            }
            else if (string.Equals(keyParts[0], "HKEY_CURRENT_USER", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(keyParts[0], "HKCU", StringComparison.OrdinalIgnoreCase))
            {
                _hKey = new UIntPtr(0x80000001u);
            }
            else if (string.Equals(keyParts[0], "HKEY_CLASSES_ROOT", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(keyParts[0], "HKCR", StringComparison.OrdinalIgnoreCase))
            {
                _hKey = new UIntPtr(0x80000000u);
            }
            else if (string.Equals(keyParts[0], "HKEY_USERS", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(keyParts[0], "HKU", StringComparison.OrdinalIgnoreCase))
            {
                _hKey = new UIntPtr(0x80000003u);
            }
            else if (string.Equals(keyParts[0], "HKEY_CURRENT_CONFIG", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(keyParts[0], "HKCC", StringComparison.OrdinalIgnoreCase))
            {
                _hKey = new UIntPtr(0x80000005u);
            }
            else
            {
                throw new ArgumentException($"Unknown registry hive {keyParts[0]}", nameof(fullKey));
            }

            // Open remote base key
            using var regKeyHKey = RegistryKey.OpenRemoteBaseKey((RegistryHive)(int)_hKey.ToUInt32(), machineName);

            // Open subkey
            using var regKey = regKeyHKey.OpenSubKey(keyParts[1]) ?? throw new IOException($"Registry key {fullKey} does not exist");

            // Get handle
            var keyHandle = regKey.Handle.DangerousGetHandle();

            // The raw handle from DangerousGetHandle is valid only while regKey is undisposed, and
            // the using declaration keeps the key open until the method returns.
            UInt32 subKeys;
            UInt32 maxSubKeyLength;
            UInt32 maxClassLength;
            UInt32 values;
            UInt32 maxValueNameLength;
            UInt32 maxValueLength;
            UInt32 securityDescriptor;
            Int64 lastWriteTime;
            // A failed query throws with its Win32 error code.
            var result = RegQueryInfoKey(new UIntPtr((ulong)keyHandle.ToInt64()), out _classStr, ref _classSize,
                IntPtr.Zero, out subKeys, out maxSubKeyLength, out maxClassLength, out values, out maxValueNameLength,
                out maxValueLength, out securityDescriptor, out lastWriteTime);
            if (result != 0)
                throw new Win32Exception(result);

            // Copies the native outputs into the struct; a failed query has already thrown above,
            // so only successful results reach this point.
            var key = new RegistryKeyInfo
            {
                SubKeys = subKeys,
                MaxSubKeyLength = maxSubKeyLength,
                MaxClassLength = maxClassLength,
                Values = values,
                MaxValueNameLength = maxValueNameLength,
                MaxValueLength = maxValueLength,
                SecurityDescriptor = securityDescriptor,
                LastWriteTime = lastWriteTime
            };

            return key;
        }

        /// <summary>
        /// LastWriteTime is a FILETIME count of 100-nanosecond intervals, and FromFileTime converts
        /// it to local time.
        /// </summary>
        public static DateTime GetLastWriteTime(string fullKey, string machineName)
        {
            return DateTime.FromFileTime(GetRegistryKeyInfo(fullKey, machineName).LastWriteTime);
        }

        /// <summary>
        /// Passes the local machine's name, so local keys are also opened through the same remote
        /// base-key path.
        /// </summary>
        public static DateTime GetLastWriteTime(string fullKey)
        {
            return DateTime.FromFileTime(GetRegistryKeyInfo(fullKey, Environment.MachineName).LastWriteTime);
        }
    }
}
