/*
 * Resolves the expression settings against a context once, before traversal. Module ids become
 * module objects from the script manager, and the trigger prototypes are carried over. Each list
 * stays null when its Modify flag is off, its source list is null, or its Clear flag is on.
 */
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;

namespace Briretec.Mos.Core.GroupActions
{
    public sealed class MonExpressionPreparedGroupActionSettings : MonClientPermissionPreparedGroupActionSettings<MonExpressionGroupActionSettings>
    {
        public MonModule[]? Modules { get; set; }

        public IMonGroupActionExpressionTrigger[]? Triggers { get; set; }

        public MonExpressionPreparedGroupActionSettings(MonExpressionGroupActionSettings settings) : base(settings)
        {
        }

        public override void Prepare(IMonContext context)
        {
            base.Prepare(context);
            if (Settings.ModifyModules && Settings.ModuleIds != null && !Settings.ClearModules)
            {
                // First throws when an id has no matching module, so one unknown id fails Prepare,
                // and with it PerformGroupAction, before any item changes.
                Modules = (from id in Settings.ModuleIds select context.ScriptManager.Modules.First((MonModule x) => (MonIdBase)x.ID == (MonIdBase)id)).ToArray();
            }

            if (Settings.ModifyTriggers && Settings.Triggers != null && !Settings.ClearTriggers)
            {
                Triggers = Settings.Triggers;
            }
        }
    }
}
