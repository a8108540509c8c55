/*
 * Write-group key pairing an area with a Start value: keys match only when both agree, and the
 * hash folds the area hash with Start.
 */
using System;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonMaskBitWriteGroupKey : MonAreaWriteGroupKey
    {
        #region Constructors

        public MonMaskBitWriteGroupKey(int area, uint start) 
            : base(area)
        {
            Start = start;
        }

        #endregion

        #region Protected methods

        protected override bool EqualsCore(MonSpanWriteGroupKey other)
        {
            if (!base.EqualsCore(other)) return false;


            // An area-matching key of another kind casts to null here and fails.
            return Start == (other as MonMaskBitWriteGroupKey)?.Start ;
        }

        protected override int GetHashCodeCore() => HashCode.Combine(base.GetHashCodeCore(), Start);

        #endregion

        #region Properties

        public uint Start { get; }
        #endregion
    }
}
