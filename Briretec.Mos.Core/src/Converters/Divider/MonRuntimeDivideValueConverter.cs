/*
 * Performs the divide conversion at run time. Each scalar is divided by the current-state
 * prototype's Divider on the way in and multiplied by it on the way back, and the result is always
 * a double.
 */
using System;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Converters.Divider
{
    public sealed class MonRuntimeDivideValueConverter :MonRuntimeValueConverter<MonDivideValueConverterPrototype>
	{
		public MonRuntimeDivideValueConverter(IMonValueConverter creator)
			: base(creator)
		{
		}


		protected override Array CreateTypedArray(int length)
		{
			return new double[length];
		}


		protected override object ConvertCore(object value)
		{
            // Inputs rejected by IsNumeric throw ArgumentException before any state is read.
            if (!value.IsNumeric())
                throw new ArgumentException("value");

			MonDivideValueConverterPrototype prototype;
            this.GetKnownState(MonRuntimeStateType.Current, out prototype);

			// Example: an int 250 with Divider 100 gives 2.5. A Divider of 0 gives Infinity, or
			// NaN when the input is also 0, instead of throwing.
			return System.Convert.ToDouble(value) / prototype.Divider;
		}

        protected override object ConvertBackCore(object value)
        {
            if (!value.IsNumeric())
                throw new ArgumentException("value");

            MonDivideValueConverterPrototype prototype;
            this.GetKnownState(MonRuntimeStateType.Current, out prototype);

            // Converting 2.5 back with Divider 100 gives 250.0 as a double, not the original
            // integer type.
            return System.Convert.ToDouble(value) * prototype.Divider;
        }

        public override MonDataType GetDataType(MonDataType sourceDataType)
        {
            if (sourceDataType == null)
                throw new ArgumentNullException(nameof(sourceDataType));

            if (sourceDataType.IsArray)
                return MonDataType.DoubleArray;
            else
                return MonDataType.Double;
        }
    }
}
