/*
 * Array-range write-group key: two keys match only when area, Type, StartAddress and Length all
 * agree, and the hash folds the base hash with those three.
 */
using Briretec.Mos.Core.DataTypes;
using System;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonArrayWriteGroupKey : MonAreaWriteGroupKey
    {
        #region Constructors

        public MonArrayWriteGroupKey(int area, MonDataType type, uint startAddress, uint length) 
            : base(area)
        {
            Type = type;
            StartAddress = startAddress;
            Length = length;
        }

        #endregion

        #region Protected methods

        protected override bool EqualsCore(MonSpanWriteGroupKey other)
        {
            if(!base.EqualsCore(other)) return false;

            var key = other as MonArrayWriteGroupKey;

            // key.Length needs no ?. because StartAddress, a uint, never equals a null result, so
            // the && stops before it when key is null.
            return Type == key?.Type && StartAddress == key?.StartAddress && Length == key.Length;
        }

        protected override int GetHashCodeCore() => HashCode.Combine(base.GetHashCodeCore(), Type, StartAddress, Length);

        #endregion

        #region Properties

        public MonDataType Type { get; }
        public uint StartAddress { get; }
        public uint Length { get; }

        #endregion
    }
}
