/*
 * Write-group key identified by Area: the overrides feed Area into the base's equality and hash
 * hooks.
 */
using System;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonAreaWriteGroupKey : MonSpanWriteGroupKey
    {
        #region Constructors

        public MonAreaWriteGroupKey(int area)
        {
            Area = area;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// A non-area key casts to null, and comparing an int with null gives false.
        /// </summary>
        protected override bool EqualsCore(MonSpanWriteGroupKey other) => Area == (other as MonAreaWriteGroupKey)?.Area;

        protected override int GetHashCodeCore() => HashCode.Combine(Area);

        #endregion

        #region Properties

        public int Area { get; }
        #endregion
    }
}
