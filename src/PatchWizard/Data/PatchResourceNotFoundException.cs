/*
 * Exception for a patch resource that cannot be found; it carries no extra data beyond the message
 * and inner exception given to Exception.
 */
using System;

namespace PatchWizard.Data
{
    class PatchResourceNotFoundException : Exception
    {
        public PatchResourceNotFoundException()
        {
        }

        public PatchResourceNotFoundException(string message)
            : base(message)
        {
        }

        public PatchResourceNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
