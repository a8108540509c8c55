using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.DataTypes;
using System;

namespace Briretec.Mos.Devices.Runtime.S7.Services
{
    /// <summary>
    /// An item that represents an area of memory used in S7 Array writes that can be used as a key.
    /// </summary>
    public class MonS7DbArrayAreaKey : MonArrayWriteGroupKey
    {
        public MonS7DbArrayAreaKey(int area, int dbNumber, MonDataType type,
            uint startAddress, uint length) : base(area, type, startAddress, length)
        {
            DbNumber = dbNumber;
        }

        /// <summary>
        /// The data block number embedded into this key.
        /// </summary>
        public int DbNumber { get; }

        /// <summary>
        /// Equality also needs the same data block number, so identical array spans in different
        /// blocks stay in separate write groups.
        /// </summary>
        protected override bool EqualsCore(MonSpanWriteGroupKey other)
        {
            if (!base.EqualsCore(other)) return false;
            return DbNumber == (other as MonS7DbArrayAreaKey)?.DbNumber;
        }

        /// <summary>
        /// Hash includes the block number to stay consistent with EqualsCore.
        /// </summary>
        protected override int GetHashCodeCore()
        {
            return HashCode.Combine(base.GetHashCodeCore(), DbNumber);
        }
    }
}
