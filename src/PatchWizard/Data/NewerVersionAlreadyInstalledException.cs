/*
 * Exception for a newer version already being installed; it adds no state and only forwards an
 * optional message and inner exception to Exception.
 */
using System;

namespace PatchWizard.Data
{
    class NewerVersionAlreadyInstalledException : Exception
    {
        public NewerVersionAlreadyInstalledException()
        {
        }

        public NewerVersionAlreadyInstalledException(string message)
            : base(message)
        {
        }

        public NewerVersionAlreadyInstalledException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
