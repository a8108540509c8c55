/*
 * Event data reported after a command has run, carrying whether it succeeded and, on failure, the
 * exception behind it.
 */
using System;
using Briretec.Mos.Client.Properties;

namespace Briretec.Mos.Client
{
    public class MonClientAfterExecuteCommandEventArgs : MonClientExecuteCommandEventArgs
    {
        public MonClientAfterExecuteCommandEventArgs([NotNull] string commandName, bool success, Exception error)
            : base(commandName)
        {
            // A failure without an error is rejected, but success with a non-null error is still
            // accepted.
            if (!success && error == null)
            {
                throw new ArgumentException(nameof(error));
            }
            Success = success;
            Error = error;
        }

        /// <summary>
        /// Success shorthand, leaving Error null.
        /// </summary>
        public MonClientAfterExecuteCommandEventArgs([NotNull] string commandName)
            : this(commandName, true, null)
        {
        }

        public bool Success { get; private set; }
        public Exception Error { get; private set; }
    }
}
