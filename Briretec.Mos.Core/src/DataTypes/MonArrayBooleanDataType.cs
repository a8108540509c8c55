/*
 * Marks the boolean type as the array type BOOLEAN[] with order 2. Because IsArray is true, the
 * inherited reader path reads arrays, and the scalar reader only throws.
 */
using System;
using System.Data.Common;

namespace Briretec.Mos.Core.DataTypes
{
    /// <summary>
    /// data type for boolean array
    /// </summary>
    public sealed class MonArrayBooleanDataType : MonBooleanDataType
    {
        /// <summary>
        /// constructor
        /// </summary>
        public MonArrayBooleanDataType() : base("BOOLEAN[]", 2)
        {
        }

        protected override bool GetScalarValueFromReaderCore(DbDataReader reader, int ordinal)
        {
            throw new NotSupportedException();
        }

        public override bool IsArray => true;
    }
}
