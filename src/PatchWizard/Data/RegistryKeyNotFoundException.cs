/*
 * Exception for a registry key that cannot be found; its three constructors only pass message and
 * inner exception through to Exception.
 */
using System;

namespace PatchWizard.Data
{
    class RegistryKeyNotFoundException : Exception
    {
        public RegistryKeyNotFoundException()
        {
        }

        public RegistryKeyNotFoundException(string message)
            : base(message)
        {
        }

        public RegistryKeyNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
