/*
 * Base for the runtime counterparts of method arguments, which fixes the runtime info type and
 * limits the creating object and prototype types.
 */
using Briretec.Mos.Core.Method;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Runtime.Method {
    public abstract class MonRuntimeMethodArgument<TObject, TPrototype> : MonRuntimeObject<TObject, TPrototype, MonRuntimeInfo>, IMonRuntimeMethodArgument where TObject : IMonMethodArgument, IMonTrackingObject, IMonTrackingHelper where TPrototype : IMonObjectPrototype, IMonMethodArgumentPrototype {
        protected MonRuntimeMethodArgument(TObject creator) : base(creator) {
        }

        /// <summary>
        /// Starting and stopping add no work of their own at this level.
        /// </summary>
        protected override void RunCore(bool isStarting) {
        }

        protected override void DeadCore(bool isStopping) {
        }

    }
}
