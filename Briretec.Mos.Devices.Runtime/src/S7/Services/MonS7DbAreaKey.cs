using Briretec.Mos.Core.Devices.Runtime;
using System;

namespace Briretec.Mos.Devices.Runtime.S7.Services
{
    /// <summary>
    /// An item that represents an area of memory pertaining to a S7 data block that can be used as a key.
    /// </summary>
    public class MonS7DbAreaKey : MonAreaWriteGroupKey
    {
        /// <summary>
        /// Creates the key from the area, and data block numbers.
        /// </summary>
        /// <param name="area">The area type assigned to this key.</param>
        /// <param name="dbNumber">The data block number in this key.</param>
        public MonS7DbAreaKey(int area, int dbNumber) : base(area)
        {
            DbNumber = dbNumber;
        }

        /// <summary>
        /// The data block number embedded into this key.
        /// </summary>
        public int DbNumber { get; }

        /// <summary>
        /// Two keys match only when the base area key matches and the other key carries the same
        /// data block number; a key of another type yields null and never matches.
        /// </summary>
        protected override bool EqualsCore(MonSpanWriteGroupKey other)
        {
            if (!base.EqualsCore(other)) return false;
            return DbNumber == (other as MonS7DbAreaKey)?.DbNumber;
        }

        /// <summary>
        /// The block number is folded into the hash so keys for different blocks in the same area
        /// land in different buckets, consistent with EqualsCore.
        /// </summary>
        protected override int GetHashCodeCore()
        {
            return HashCode.Combine(base.GetHashCodeCore(), DbNumber);
        }
    }
}
