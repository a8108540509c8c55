/*
 * Holds one data address with the raw value states read for it, and pushes those states to every
 * tag bound to that address through the shared dispatcher info. All four constructors lead into
 * the last one. The block-info overloads pass on info.InterrogatorInfo, and the single-state
 * overloads wrap the state in a one-element array. UpdateValues builds one set of update arguments
 * and hands it to each tag in turn, stamping the shared info's last-update times as it goes.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonAddressDataSet
    {
        /// <summary>
        /// Shared with the dispatcher. UpdateValues reads its tags and hash and writes its
        /// last-update times.
        /// </summary>
        private readonly MonDispatcherAddressInfo _info;

        public MonAddressDataSet([NotNull] IMonDataAddressPrototype address, [NotNull] MonRawValueState ovs, [NotNull] MonBlockAddressInfo info)
            : this(address, new[] { ovs }, info.InterrogatorInfo)
        {
            if (ovs == null) throw new System.ArgumentNullException(nameof(ovs));
        }

        public MonAddressDataSet([NotNull] IMonDataAddressPrototype address, [NotNull] MonRawValueState ovs, [NotNull] MonDispatcherAddressInfo info)
            : this(address, new[] { ovs }, info)
        {
            if (ovs == null) throw new System.ArgumentNullException(nameof(ovs));
        }

        public MonAddressDataSet([NotNull] IMonDataAddressPrototype address, [NotNull] System.Collections.Generic.IEnumerable<MonRawValueState> values,
            [NotNull] MonBlockAddressInfo info) : this(address, values, info.InterrogatorInfo)
        {
            if (values == null) throw new System.ArgumentNullException(nameof(values));
        }

        public MonAddressDataSet([NotNull] IMonDataAddressPrototype address, [NotNull] System.Collections.Generic.IEnumerable<MonRawValueState> values,
            [NotNull] MonDispatcherAddressInfo info)
        {
            if (values == null) throw new System.ArgumentNullException(nameof(values));
            _info = info ?? throw new System.ArgumentNullException(nameof(info));

            Address = address ?? throw new System.ArgumentNullException(nameof(address));
            // Copies the sequence into a new list, so later changes to the caller's sequence do
            // not reach this set.
            Values = new System.Collections.Generic.List<MonRawValueState>(values);
        }
        public MonTagValueChangedQueuedTask UpdateValues(IMonRuntimeDeviceBase target, bool ensureAscendingOrder, [CanBeNull] MonTagValueChangedQueuedTask waitBeforeRun)
        {
            // One argument object serves every tag, so all tags see the same address, hash and
            // values.
            var args = new MonRuntimeTagUpdateArgs(Address, _info.AddressHash, Values, ensureAscendingOrder);
            var task = (MonTagValueChangedQueuedTask) null;
            
            foreach (var tag in _info.Tags)
            {
                _info.LastTimeUtc = args.LastValue.UtcTime;
                
                _info.LastTimestamp = Utils.MonDateTimeUtils.UptimeMilliseconds;
                // Each tag gets the same waitBeforeRun, so the tasks are not chained. Only the
                // last tag's task is returned, or null when there are no tags.
                task = tag.UpdateState(target, args, waitBeforeRun);
            }

            return task;
        }

        public IMonDataAddressPrototype Address { get; }

        public System.Collections.Generic.List<MonRawValueState> Values { get; }
    }
}
