/*
 * Handles writes to variable addresses by storing each value into the variable space's entry
 * instead of sending it to a driver. There is no grouping or aggregation: every address maps to
 * the single MonUnit key, and write optimization is None. Live tag writes and restored write jobs
 * both pass through SetVariable. Each batch stamps every per-address result with one UTC time.
 * Command writes are not supported.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonVariableWriteService<TPrototype> : MonNoneAggregatedWriteService<MonDbConnectorDriverBase, TPrototype, MonUnit, MonUnit, IMonVariableAddressPrototype, MonUnit>
        where
        TPrototype : IMonAbstractRequesterPrototype
    {
        public MonVariableWriteService(IMonRuntimeDevice<TPrototype> owner)
            : base(owner)
        {
        }

        public override void InitializeInstance()
        {
            base.InitializeInstance();

            // Restored write jobs are replayed through the same SetVariable path as live writes.
            RestoreJobHandler = RestoreHandler;
        }
        protected override bool ShouldPriorGrouping(TPrototype proto)
        {
            return false;
        }

        protected override MonWriteMode? ActualWriteOptimization
        {
            get
            {
                return MonWriteMode.None;
            }
        }

        protected override MonUnit CreateGroupKey(MonUnit priorKey, MonNoneAggregation aggregation)
        {
            return MonUnit.Instance;
        }
        protected override MonUnit GetPriorGroupKey(IMonVariableAddressPrototype prototype)
        {
            throw new NotSupportedException();
        }
        protected override MonUnit GetAggregationKey(IMonVariableAddressPrototype prototype)
        {
            return MonUnit.Instance;
        }

        protected override Task ExecuteCommandCoreAsync(MonDbConnectorDriverBase driver, MonCommandWriteBlock block, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }
        protected override Task WriteTagsCoreAsync(MonDbConnectorDriverBase driver, MonTagWriteBlock<MonUnit, IMonVariableAddressPrototype> block, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            // The time is taken once, so all results in the block carry the same timestamp.
            DateTime time = DateTime.UtcNow;

            // Addresses and Values are parallel lists, so result i always belongs to address i.
            for (Int32 i = 0; i < block.Addresses.Count; i++)
            {
                IMonVariableAddressPrototype address = block.Addresses[i];

                Object value = block.Values[i];

                // Each address gets its own status, and a failure for one address does not stop
                // the rest of the block.
                MonValueStatus setStatus = SetVariable(address, value);

                block.SetCertainResult(i, (MonRuntimeValueStatus)setStatus, time);
            }

            // All work is synchronous, so a completed task is returned.
            return Task.CompletedTask;
        }
        protected MonValueStatus SetVariable(IMonVariableAddressPrototype address, Object value)
        {
            // If the connector has no variable space, every address in the call reports
            // DriverFailure.
            IMonVariableObtainer obtainer = Owner.GetService<IMonConnectorObtainService>().GetVariableSpace();

            if (null == obtainer)
            {
                return MonValueStatus.DriverFailure;
            }

            // A variable can be written only after an address with the same Ident has been
            // attached to the obtainer; otherwise the result is NotFound.
            if (!obtainer.TryGetVariable(address.Ident, out MonVariableInfo info))
            {
                return MonMosUtils.NotFound;
            }

            // The value is stored as given, without conversion to the address data type. The
            // writing address's qualifier replaces the one stored on attach.
            info.Value = value;
            info.Qualifier = address.Qualifier;

            return (MonValueStatus)MonRuntimeValueStatus.Okay;
        }

        protected void RestoreHandler(IMonWriteJob job)
        {
            // Jobs of any other type are ignored and get no results set.
            if (job is MonTagWriteJob<IMonVariableAddressPrototype> cast)
            {
                DateTime time = DateTime.UtcNow;

                for (Int32 i = 0; i < cast.Addresses.Length; i++)
                {
                    var (address, value) = (cast.Addresses[i], cast.Values[i]);

                    MonValueStatus setStatus = SetVariable(address, value);

                    cast.SetCertainResult(i, (MonRuntimeValueStatus)setStatus, time);
                }
            }
        }
    }
}
