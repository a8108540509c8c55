/*
 * Types for span groups: the key that identifies a group, the options that carry the array flag,
 * and a comparer that sorts byte-block addresses for the group's sorted collection.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    public class MonSpanGroupKey
    {
        /// <summary>
        /// For non-array groups, order and size are both -1.
        /// </summary>
        public MonSpanGroupKey(int startAddress, int order, int size)
        {
            StartAddress = startAddress;
            Order = order;
            Size = size;
        }

        public int StartAddress { get; }

        public int Order { get; }

        public int Size { get; }

        /// <summary>
        /// Size is -1 only when the key was built for a group that is not an array.
        /// </summary>
        public bool IsArray => Size != -1;
    }


    public class MonSpanGroupOptions<TBaseAddress> : MonPollingGroupOptions<TBaseAddress>
    {
        /// <summary>
        /// Forwards the items and the address comparer to the base options. The items are not
        /// checked here.
        /// </summary>
        public MonSpanGroupOptions([NotNull] IEnumerable<(TBaseAddress Address, MonPollingAddressInfo Info)> items, bool isArray, IComparer<TBaseAddress> addressComparer) : base(items, addressComparer)
        {
            IsArray = isArray;
        }

        public bool IsArray { get; }
    }

    /// <summary>
    /// Orders addresses by array flag, then start address, then data type, and finally by bit index
    /// or element count.
    /// </summary>
    public class MonSpanAddressComparer : IComparer<IMonByteBlockDataAddressPrototype>
    {
        public static readonly MonSpanAddressComparer Instance = new MonSpanAddressComparer();

        public int Compare(IMonByteBlockDataAddressPrototype x, IMonByteBlockDataAddressPrototype y)
        {
            // A null sorts before any address, and two nulls compare equal.
            switch (x,y)
            {
                case (null, null)         :    return 0;
                case (null, not null)      :    return -1;
                case (not null, null)      :    return 1;
            }

            // false sorts before true, so non-array addresses come before arrays.
            var result = x.DataType.IsArray.CompareTo(y.DataType.IsArray);
            if (result!= 0)
            {
                return result;
            }

            result = x.StartAddress.CompareTo(y.StartAddress);
            if (result != 0)
            {
                return result;
            }
            result = x.DataType.CompareTo(y.DataType);
            if (result != 0)
            {
                return result;
            }

            // Two Boolean addresses at the same start are ordered by bit index, but only when both
            // of them expose one.
            if (x.DataType==MonDataType.Boolean && x is IMonCommonBitIndexerDataAddress xbit && y is IMonCommonBitIndexerDataAddress ybit)
            {
                return xbit.BitIndex.CompareTo(ybit.BitIndex);
            }


            // Arrays with the same start and type are ordered by length.
            if (x.DataType.IsArray)
            {
                return x.NumberOfElements.CompareTo(y.NumberOfElements);
            }

            if (x.DataType.HasVariableSize)
            {
                return x.NumberOfElements.CompareTo(y.NumberOfElements);
            }

            // Equal results from every check count as the same address.
            return 0;
        }
    }
}
