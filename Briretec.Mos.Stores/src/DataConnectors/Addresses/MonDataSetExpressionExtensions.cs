/*
 * Small helpers that list a columnar prototype's column names, with an empty list when no column
 * set is assigned, and that map expression value types onto data types.
 */
using System;
using System.Linq;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public static class MonDataSetExpressionExtensions
    {
        public static MonValueCollection<string> GetColumnNameCollection(this IMonColumnarAddressPrototype address)
        {
            // A missing column set yields an empty collection instead of a null reference.
            if (address.ColumnSet is null)
                return new MonValueCollection<string>(Array.Empty<string>());

            return new MonValueCollection<string>(address.ColumnSet.Columns.Select(x => x.Name));
        }

        public static MonDataType GetDataType(this MonExpressionValueType type)
        {
            // Int maps to DInt; any value other than the four listed throws.
            return type switch
            {
                MonExpressionValueType.Long => MonDataType.Long,
                MonExpressionValueType.Int => MonDataType.DInt,
                MonExpressionValueType.String => MonDataType.String,
                MonExpressionValueType.Boolean => MonDataType.Boolean,
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
