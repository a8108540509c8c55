/*
 * Gives read-only access to script modules, expression groups and expressions as three separate
 * sequences.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.DataModel
{
    /// <summary>
    /// Only getters are declared, so nothing here changes an entry.
    /// </summary>
    public interface IMonScriptManagerInfo : IMonObjectTreeManagerInfo, IMonSlotIndexHolder
    {
        IEnumerable<MonModule> Modules { get; }

        IEnumerable<MonExpressionGroup> Groups { get; }

        IEnumerable<MonExpression> Expressions { get; }
    }
}
