using System;

namespace PatchWizard.Data
{
    /// <summary>
    /// Raised when the Windows version is older than the patch supports.
    /// </summary>
    class UnsupportedWindowsVersionException : Exception
    {
        public UnsupportedWindowsVersionException()
        {
        }

        public UnsupportedWindowsVersionException(string message)
            : base(message)
        {
        }

        public UnsupportedWindowsVersionException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
