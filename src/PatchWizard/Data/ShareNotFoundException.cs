using System;

namespace PatchWizard.Data
{
    /// <summary>
    /// Raised when the share given for an installation cannot be found.
    /// </summary>
    class ShareNotFoundException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShareNotFoundException"/> class.
        /// </summary>
        public ShareNotFoundException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShareNotFoundException"/> class.
        /// </summary>
        /// <param name="message">
        /// Detailed exception message explaining why the exception was thrown
        /// </param>
        public ShareNotFoundException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShareNotFoundException"/> class.
        /// </summary>
        /// <param name="message">
        /// Detailed exception message explaining why the exception was thrown
        /// </param>
        /// <param name="inner">
        /// Inner exception details leading to exception being thrown.
        /// </param>
        public ShareNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
