/*
 * Exception for a failed registry write; it holds no state of its own and forwards the message and
 * inner exception to Exception.
 */
using System;

namespace PatchWizard.Data
{
    class RegistryWriteException : Exception
    {
        public RegistryWriteException()
        {
        }

        public RegistryWriteException(string message)
            : base(message)
        {
        }

        public RegistryWriteException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
