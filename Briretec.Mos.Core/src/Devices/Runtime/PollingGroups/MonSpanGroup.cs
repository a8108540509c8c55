/*
 * A polling group that covers one contiguous inclusive byte range, from Start to End. The range is
 * fixed when the group is initialised, from the smallest start and the largest end of its
 * addresses. It is used to decide whether a new address fits and to build the group key. The
 * detach hook raises HasChanges whenever removing a tag would shrink the range or empty the group,
 * so the owner can regroup.
 */
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    public abstract class MonSpanGroup<TDriver, TDevice, TBaseAddress>
        : MonPollingGroup<TDriver, TDevice, TBaseAddress, MonSpanGroupOptions<TBaseAddress>, MonSpanGroupKey>, IMonSpanGroup<TDriver, TDevice, TBaseAddress>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonByteBlockDataAddressPrototype
    {
        private bool _isArray;

        protected MonSpanGroup([NotNull] IMonRuntimeDeviceBase owner) : base(owner)
        {
        }

        protected override void InitializeCore(MonSpanGroupOptions<TBaseAddress> options)
        {
            base.InitializeCore(options);
            _isArray = options.IsArray;

            // With no addresses, Start and End both stay 0.
            if (Addresses.Any())
            {
                Start = Addresses.Select(x => (IMonByteBlockDataAddressPrototype)x.Key).Min(x => x.StartAddress);
                End = Addresses.Select(x => (IMonByteBlockDataAddressPrototype)x.Key).Max(x => x.EndAddress);
            }
        }

        public override bool CanBeAttached(TBaseAddress address)
        {
            // Arrays and variable-size types are never attached to an existing span.
            if (address.DataType.IsArray || address.DataType.HasVariableSize)
            {
                return false;
            }
            // Example: a span from 10 to 19 accepts an address from 12 to 15 but rejects one from
            // 18 to 20.
            return Start <= address.StartAddress && address.EndAddress <= End;
        }

        public uint Start { get; private set; }

        public uint End { get; private set; }

        /// <summary>
        /// Both ends are inclusive, so a span from 10 to 19 has a Length of 10. The result is
        /// truncated to ushort.
        /// </summary>
        public uint Length => (ushort)(End - Start + 1);


        public bool IsArray => _isArray;

        public bool IsOverlap(uint start, uint size)
        {
            // Turns the size into an inclusive end, so start 5 with size 4 covers 5 through 8.
            var end = start + size - 1;
            return MathUtils.IsOverlap(Start, End, start, end);
        }

        protected override void BeforeDetachInterceptor(MonObtainerModifyInfo<TBaseAddress> args)
        {
            base.BeforeDetachInterceptor(args);
            var address = (IMonByteBlockDataAddressPrototype)args.Address;
            if (address == null)
            {
                throw new System.ArgumentException(nameof(args));
            }
            // If this is the last tag on the only address that starts at Start, removing it would
            // raise Start, so the range changes.
            if (address.StartAddress == Start && Addresses[args.Address].TagCount == 1)
            {
                if (Addresses.Select(x => x.Key).Count(x => x.StartAddress == Start) == 1)
                {
                    args.HasChanges.TurnOn();
                    return;
                }
            }
            // The same check for End: the last tag on the only address that ends at End would
            // lower End.
            if (address.EndAddress == End && Addresses[args.Address].TagCount == 1)
            {
                if (Addresses.Select(x => x.Key).Count(x => x.EndAddress == End) == 1)
                {
                    args.HasChanges.TurnOn();
                    return;
                }
            }

            // Removing the tag on the group's last address may empty the group.
            if (Addresses.Count == 1)
            {
                args.HasChanges.TurnOn();
            }
        }

        protected override MonSpanGroupKey CreateGroupKey()
        {
            // Uses the first address in the collection's sorted order.
            var representedAddress = (TBaseAddress)Addresses.Keys.FirstOrDefault();
            int order = -1;
            int size = -1;
            // Order and size stay -1 for non-array groups, and MonSpanGroupKey.IsArray reads that
            // -1.
            if (IsArray && representedAddress != null)
            {
                order = representedAddress.DataType.Order;
                size = (int)representedAddress.NumberOfElements;
            }

            if (representedAddress==null)
            {
                // An empty group gets a null key.
                return default;
            }

            return new MonSpanGroupKey((int)representedAddress.StartAddress, order, size);
        }
    }
}
