/*
 * Event data raised before a command runs, carrying only the command name, which the base rejects
 * if null.
 */
using Briretec.Mos.Client.Properties;

namespace Briretec.Mos.Client
{
    public class MonClientBeforeExecuteCommandEventArgs : MonClientExecuteCommandEventArgs
    {
        public MonClientBeforeExecuteCommandEventArgs([NotNull] string commandName)
            : base(commandName)
        {
        }
    }
}
