using System;
using System.Globalization;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent a float data type = 32 bits of data usually used for floating point numbers, using IEEE-754 calculation.
	/// </summary>
	public abstract class MonFloatDataType : MonNumericDataType<float> {
		/// <summary>
		/// Creates a new float data type.
		/// </summary>
		protected MonFloatDataType( string name, short order ) : base( name, order ) { }

		/// <summary>
		/// Gets the length in bytes of a single value.
		/// </summary>
		public override ushort GetSingleSize() {
			return 2 * MonDataType.BYTES_PER_WORD;
		}

		/// <summary>
		/// Returns a representation of the value as bytes, the value must match the data type of the current instance.
		/// </summary>
		protected override byte[] SingleValueToBytes( object value ) {
			if( value == null ) {
				throw new ArgumentNullException( "value" );
			}
			float typedValue = Convert.ToSingle( value, CultureInfo.InvariantCulture );
			return BitConverter.GetBytes( typedValue );
		}

		/// <summary>
		/// Returns an object representing the binary.
		/// </summary>
		protected override object SingleValueFromBytes( byte[] bytes ) {
			return BitConverter.ToSingle( bytes, 0 );
		}

		/// <summary>
		/// Converts the value to the typed data type.
		/// The conversion is strict, meaning the value must match to data type.
		/// </summary>
		protected override float StrictConvertScalarValue( object value ) {
			return Convert.ToSingle( value, CultureInfo.InvariantCulture );
		}

		/// <summary>
		/// Gets whether the data type has limits.
		/// </summary>
		public override bool HasLimits => true;

		/// <summary>
		/// Gets the maximum value.
		/// </summary>
		protected override float TypedMaximum => float.MaxValue;

		/// <summary>
		/// Gets the minimum value.
		/// </summary>
		protected override float TypedMinimum => float.MinValue;

		/// <summary>
		/// Resolves conversion the MOS verion of the data type; the text is read invariantly, so
		/// the decimal mark is '.'.
		/// </summary>
		protected override bool TryParseTypedScalarImpl( string input, out float result ) {
			if( string.IsNullOrWhiteSpace( input ) ) {
				result = 0;
				return false;
			}
			return float.TryParse( input, NumberStyles.Float, CultureInfo.InvariantCulture, out result );
		}
	}
}
