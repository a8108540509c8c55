/*
 * Turns the obtainer's addresses into polling groups that each read a span of bytes.
 * MonByteBlockGenerator sorts the scalar, fixed-size addresses by start address and packs them,
 * gaps allowed, into blocks bounded by MaxLength. It gives each array or variable-size address a
 * block of its own. Each block becomes a group through CreateGroup with the address comparer.
 * Groups are ordered by MonSpanGroupComparer: non-array keys first, then by start address, order
 * and size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Helpers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    /// <summary>
    /// реализация группового obtainer'а, которая поддерживает чтение диапазона байт
    /// </summary>
    public abstract class MonSpanObtainer<TDriver, TDevice, TBaseAddress, TGroup> : MonDeviceObtainer<TDriver, TDevice, TBaseAddress,
        IMonRuntimeDeviceBase, MonSpanGroupKey, TGroup, MonSpanGroupOptions<TBaseAddress>>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonByteBlockDataAddressPrototype
        where TGroup : IMonSpanGroup<TDriver, TDevice, TBaseAddress>,
        IMonPollingGroup<TDriver, TDevice, TBaseAddress, MonSpanGroupOptions<TBaseAddress>, MonSpanGroupKey>
    {
        /// <summary>
        /// One comparer exists per closed generic type and is shared by all its obtainers. It
        /// compares the addresses themselves, through the identity selector, with
        /// MonSpanAddressComparer in ascending order.
        /// </summary>
        private static readonly MonKeyComparer<TBaseAddress, IMonByteBlockDataAddressPrototype> AddressComparerInstance
            = new MonKeyComparer<TBaseAddress, IMonByteBlockDataAddressPrototype>(
                x => x, MonSpanAddressComparer.Instance, null, MonCompareMode.Ascending);

        /// <summary>
        /// конструктор
        /// </summary>
        protected MonSpanObtainer(uint updateRate, IMonRuntimeBlockDevice owner) : base(updateRate, owner)
        {
        }

        /// <summary>
        /// максимальный кол-во байт в диапазоне - оно должно сохранять полный диапазон адреса
        /// </summary>
        public abstract uint MaxLength { get; }


        protected override IEnumerable<TGroup> GeneratePollingGroups(CancellationToken cancellationToken)
        {
            // Each Addresses item pairs an address (Item1) with its info (Item2), and the block
            // dictionary is cast back to those pairs in insertion order. Gaps are allowed, so with
            // MaxLength 16, addresses at 100–101 and 104–107 share a block. An address at 120
            // starts a new block, because it cannot end before 116.
            return MonByteBlockGenerator.Generate(
                Addresses, MaxLength,
                x => x.Item1,
                x => new MonPollingAddressInfo(x.Item2.Tags, x.Item2),
                (elements, isArray) =>
                    CreateGroup(new MonSpanGroupOptions<TBaseAddress>(
                        elements.Cast<System.Collections.DictionaryEntry>().Select(x =>
                            ((TBaseAddress)x.Key, (MonPollingAddressInfo)x.Value)), isArray, Comparer)),
                true, cancellationToken);
        }

        /// <summary>
        /// компарер адресов
        /// </summary>
        protected override IComparer<TBaseAddress> Comparer => AddressComparerInstance;

        /// <summary>
        /// компарер групп
        /// </summary>
        protected override IComparer<MonSpanGroupKey> GroupComparer => MonSpanGroupComparer.Instance;

        private sealed class MonSpanGroupComparer : IComparer<MonSpanGroupKey>
        {
            public static readonly MonSpanGroupComparer Instance = new MonSpanGroupComparer();

            public int Compare(MonSpanGroupKey? x, MonSpanGroupKey? y)
            {
                // A null key sorts before any non-null key.
                if (x == null && y == null)
                {
                    return 0;
                }

                if (x == null)
                {
                    return -1;
                }

                if (y == null)
                {
                    return +1;
                }

                // Because false sorts before true, non-array keys come before array keys.
                var arrayResult = x.IsArray.CompareTo(y.IsArray);
                if (arrayResult != 0)
                {
                    return arrayResult;
                }

                var startAddressResult = x.StartAddress.CompareTo(y.StartAddress);
                if (startAddressResult != 0)
                {
                    return startAddressResult;
                }

                // Keys with the same start address are ordered by Order, then by Size.
                var priorityResult = x.Order.CompareTo(y.Order);
                if (priorityResult != 0)
                {
                    return priorityResult;
                }

                return x.Size.CompareTo(y.Size);
            }
        }
    }
}
