/*
 * Test fixtures that change machine state and undo it on Dispose. TempDir creates a uniquely named
 * folder under the system temp path and deletes it recursively. AmRegistryValue overwrites one
 * value under HKLM, then restores that value's old data and kind.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace PatchWizard.Tests.AutomationMachine
{
    sealed class TempDir : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        public TempDir() => Directory.CreateDirectory(Path);
        /// <summary>
        /// Creates any intermediate folders in the relative name, so a caller can write a nested
        /// file such as id/config/Environment.xml in one call. It returns the full path.
        /// </summary>
        public string File(string name, string text = "")
        {
            var path = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
            return path;
        }
        public void Dispose() => Directory.Delete(Path, true);
    }

    /// <summary>Sets (or with null deletes) a value under HKLM\Software\Automation Machine and restores it on Dispose.</summary>
    sealed class AmRegistryValue : IDisposable
    {
        const string KeyPath = @"Software\Automation Machine";
        readonly string _name;
        readonly object _old;
        readonly RegistryValueKind _kind;
        readonly bool _keyExisted;

        public AmRegistryValue(string name, string value)
        {
            _name = name;
            // Records whether the key was there before, because CreateSubKey below creates it;
            // Dispose uses this to remove only a key this instance created.
            using (var key = Registry.LocalMachine.OpenSubKey(KeyPath)) _keyExisted = key != null;
            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                _old = key.GetValue(name);
                // The kind is read only when a value existed, so the restore keeps its original
                // registry type.
                if (_old != null) _kind = key.GetValueKind(name);
                if (value == null) key.DeleteValue(name, false);
                else key.SetValue(name, value);
            }
        }

        public void Dispose()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                if (_old != null) key.SetValue(_name, _old, _kind);
                else key.DeleteValue(_name, false);
                // The key is deleted only if it did not exist before and is now empty, so values
                // or subkeys written in the meantime are kept.
                if (_keyExisted || key.ValueCount + key.SubKeyCount > 0) return;
            }
            Registry.LocalMachine.DeleteSubKey(KeyPath, false);
        }
    }
}
