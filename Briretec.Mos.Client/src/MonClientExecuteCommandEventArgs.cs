/*
 * Shared base for the before and after command event data, holding the command name and rejecting
 * null at construction, so every instance has a name.
 */
using System;
using Briretec.Mos.Client.Properties;

namespace Briretec.Mos.Client
{
    public abstract class MonClientExecuteCommandEventArgs : EventArgs
    {
        protected MonClientExecuteCommandEventArgs([NotNull] string commandName)
        {
            if (commandName == null) throw new ArgumentNullException(nameof(commandName));
            CommandName = commandName;
        }

        public string CommandName { get; private set; }
    }
}
