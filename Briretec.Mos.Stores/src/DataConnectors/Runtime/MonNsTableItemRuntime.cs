/*
 * Runtime counterpart of a namespace table item, built with that item as its creator. Starting and
 * stopping add nothing, because both overrides are empty.
 */
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Stores.DataConnectors.Runtime
{
    public class MonNsTableItemRuntime : MonRuntimeObject<MonNsTableItem, MonNsTableItemPrototype, MonRuntimeInfo>
    {
        public MonNsTableItemRuntime(MonNsTableItem creator) : base(creator)
        {}

        protected override void RunCore(bool isStarting)
        {
        }

        protected override void DeadCore(bool isStopping)
        {
        }
    }
}
