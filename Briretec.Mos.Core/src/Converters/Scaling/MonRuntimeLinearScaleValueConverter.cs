/*
 * Runs linear scaling at run time. Each numeric input is converted to double and passed to
 * MathUtils.LinearScaling with the bounds of the current-state prototype, and the result type is a
 * double or a double array.
 */
using System;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Converters.Scaling
{
    public sealed class MonRuntimeLinearScaleValueConverter :MonRuntimeValueConverter<MonLinearScaleValueConverterPrototype>
	{
		public MonRuntimeLinearScaleValueConverter(IMonValueConverter creator)
			: base(creator)
		{
		}


		protected override Array CreateTypedArray(int length)
		{
			return new double[length];
		}


		protected override object ConvertCore(object value)
		{
            // Non-numeric input throws ArgumentException, whose message is just the parameter
            // name.
            if (!value.IsNumeric())
                throw new ArgumentException(nameof(value));

			MonLinearScaleValueConverterPrototype prototype;
            this.GetKnownState(MonRuntimeStateType.Current, out prototype);

			// Passes the scaled range first and the raw range second. ConvertBackCore swaps the
			// two pairs, so the same helper serves both directions.
			return MathUtils.LinearScaling(prototype.ScaledLow, prototype.ScaledHight, prototype.RawLow, prototype.RawHight, System.Convert.ToDouble(value));
		}

        protected override object ConvertBackCore(object value)
        {
            if (!value.IsNumeric())
                throw new ArgumentException(nameof(value));

            MonLinearScaleValueConverterPrototype prototype;
            this.GetKnownState(MonRuntimeStateType.Current, out prototype);

            return MathUtils.LinearScaling(prototype.RawLow, prototype.RawHight, prototype.ScaledLow, prototype.ScaledHight, System.Convert.ToDouble(value));
        }

        public override MonDataType GetDataType(MonDataType sourceDataType)
        {
            if (sourceDataType == null)
                throw new ArgumentNullException(nameof(sourceDataType));

            // Any array source maps to DoubleArray and every scalar maps to Double, matching the
            // double[] storage from CreateTypedArray.
            if (sourceDataType.IsArray)
                return MonDataType.DoubleArray;
            else
                return MonDataType.Double;
        }
    }
}
