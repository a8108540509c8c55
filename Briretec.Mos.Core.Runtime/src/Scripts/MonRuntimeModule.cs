/*
 * The runtime side of a script module. On each snapshot update it reparses the module's code with
 * Jint when the snapshot is the first one or the code text has changed. It keeps the prepared
 * program together with an error flag and raises CodeChanged for listeners. Run and dead
 * transitions do nothing.
 */
using System;
using Acornima.Ast;
using Briretec.Common.Utils;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime.Properties;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Scripts.Runtime;

namespace Briretec.Mos.Core.Runtime.Scripts
{
	public sealed class MonRuntimeModule : MonRuntimeObject<MonModule, MonModulePrototype, MonRuntimeInfo>, IMonRuntimeModule
    {
        public event EventHandler CodeChanged; 


        public MonRuntimeModule(MonModule creator): base(creator)
        {
        }

        protected override void UpdateSnapshotCore(MonModule creator, MonModulePrototype prevPrototype, MonModulePrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            bool hasChanged = false;

            // The first snapshot always parses. Later ones parse only when the code string differs
            // by value, so any character change, even whitespace, counts.
            if (prevPrototype == null)
            {
                hasChanged = true;
            }
            else if (prevPrototype.Code != curPrototype.Code)
            {
                hasChanged = true;
            }


            if (hasChanged)
            {
                try
                {
                    Program = Jint.Engine.PrepareScript(curPrototype.Code, null, true);
                    HasError = false;
                }
                catch (Exception e)
                {
                    // A parse failure is logged as a warning rather than thrown, and it leaves
                    // Program null and HasError true.
                    var errorMsg = string.Format(Resources.Error_MonRuntimeModule_UpdateSnapshotCore_Failed_to_parse_code__, e.Message);
                    Log(errorMsg, MonLogEventType.Warning);

                    Program = null;
                    HasError = true;
                }

                // Raised after both success and failure, so listeners must check HasError or
                // Program.
                CodeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void RunCore(bool isStarting)
        {
        }

        protected override void DeadCore(bool isStopping)
        {
        }

        public override MonClientAccessCategory Category => MonClientAccessCategory.Scripts;


        /// <summary>
        /// The name is the text of the current id, which is cast to MonTextId.
        /// </summary>
        public string Name => ((MonTextId) GetId(MonRuntimeStateType.Current)).Text;
        public Jint.Prepared<Script>? Program { get; private set; }
        public bool HasError { get; private set; }
    }
}
