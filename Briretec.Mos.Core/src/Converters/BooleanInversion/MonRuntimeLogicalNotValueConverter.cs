/*
 * Runtime boolean negation where both directions invert a bool, since NOT is its own inverse. The
 * output data type is Boolean or BooleanArray, following whether the source is an array.
 */
using System;
using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Core.Converters.BooleanInversion
{
    public sealed class MonRuntimeLogicalNotValueConverter : MonRuntimeValueConverter<MonLogicalNotValueConverterPrototype>
    {
        public MonRuntimeLogicalNotValueConverter(IMonValueConverter creator)
            : base(creator)
        {
        }

        protected override Array CreateTypedArray(int length)
        {
            return new bool[length];
        }

        private bool ConvertHelper(object value)
        {
            // Any non-bool input, null included, throws ArgumentException whose message is
            // "value".
            if (!(value is bool))
            {
                throw new ArgumentException("value");
            }
            return !(bool) value;
        }

        protected override object ConvertCore(object value)
        {
            return ConvertHelper(value);
        }

        protected override object ConvertBackCore(object value)
        {
            return ConvertHelper(value);
        }

        /// <summary>
        /// Only the source's array-ness matters, so any array type maps to BooleanArray and any
        /// scalar to Boolean, while a null source throws.
        /// </summary>
        public override MonDataType GetDataType(MonDataType sourceDataType)
        {
            if (sourceDataType == null)
            {
                throw new ArgumentNullException(nameof(sourceDataType));
            }
            if (sourceDataType.IsArray)
            {
                return MonDataType.BooleanArray;
            }
            return MonDataType.Boolean;
        }
    }
}
