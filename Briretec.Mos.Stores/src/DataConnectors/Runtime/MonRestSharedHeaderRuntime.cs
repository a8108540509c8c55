/*
 * Gives a shared REST header a runtime counterpart that does nothing on start or stop, because
 * both lifecycle hooks are empty.
 */
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Stores.DataConnectors.Runtime
{
    public class MonRestSharedHeaderRuntime : MonRuntimeObject<MonRestSharedHeader, MonRestSharedHeaderPrototype, MonRuntimeInfo>
    {
        public MonRestSharedHeaderRuntime(MonRestSharedHeader creator) : base(creator)
        {
        }

        protected override void RunCore(bool isStarting)
        {
        }

        protected override void DeadCore(bool isStopping)
        {
        }
    }
}
