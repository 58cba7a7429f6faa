/*
 * Exception for a failed patch extraction; the constructors add no state and only forward the
 * message and inner exception to the base class.
 */
using System;

namespace PatchWizard.Data
{
    class PatchExtractionFailedException : Exception
    {
        public PatchExtractionFailedException()
        {
        }

        public PatchExtractionFailedException(string message)
            : base(message)
        {
        }

        public PatchExtractionFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
