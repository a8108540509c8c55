using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Handles a pending property change; the handler may cancel it through the arguments.
    /// </summary>
    public delegate void AcceptPendingChangeHandler(object sender, AcceptPendingChangeEventArgs e);
}
