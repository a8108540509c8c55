/*
 * Exposes the script manager's modules, expression groups and expressions for the object tree.
 * Configure rejects a null context, then stores the three sequences exactly as the context's
 * script manager returns them. No copy or filter is applied here.
 */
using System;
using System.Collections.Generic;

using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;

namespace Briretec.Mos.Core.DataModel
{
    public class MonScriptManagerInfo : MonObjectTreeManagerInfo, IMonScriptManagerInfo
    {
        public IEnumerable<MonModule> Modules { get; set; }
        public IEnumerable<MonExpressionGroup> Groups { get; set; }
        public IEnumerable<MonExpression> Expressions { get; set; }

        public override void Configure([NotNull] IMonContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            Modules = context.ScriptManager.Modules;
            Groups = context.ScriptManager.Groups;
            Expressions = context.ScriptManager.Expressions;
        }
    }
}
