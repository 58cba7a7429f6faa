using System;

namespace AutomationMachine.Data.Exceptions
{
    /// <summary>
    /// Raised when the name of the current computer cannot be used.
    /// </summary>
    public class ComputerNameInvalidException : Exception
    {
        public ComputerNameInvalidException(string message)
            : base(message)
        {
        }
    }
}
