using System;
using System.Globalization;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent an int data type = 16 bits of data, signed.
	/// </summary>
	public abstract class MonIntDataType : MonNumericDataType<short> {
		/// <summary>
		/// Creates a new int data type.
		/// </summary>
		protected MonIntDataType( string name, short order ) : base( name, order ) { }

		/// <summary>
		/// Gets the length in bytes of a single value.
		/// </summary>
		public override ushort GetSingleSize() {
			return MonDataType.BYTES_PER_WORD;
		}

		/// <summary>
		/// Returns a representation of the value as bytes, the value must match the data type of the current instance.
		/// </summary>
		protected override byte[] SingleValueToBytes( object value ) {
			if( value == null ) {
				throw new ArgumentNullException( "value" );
			}
			short typedValue = MathUtils.ConvertAndRoundShort( value, Rounding );
			return BitConverter.GetBytes( typedValue );
		}

		/// <summary>
		/// Returns an object representing the binary.
		/// </summary>
		protected override object SingleValueFromBytes( byte[] bytes ) {
			return BitConverter.ToInt16( bytes, 0 );
		}

		/// <summary>
		/// Converts the value to the typed data type.
		/// The conversion is strict, meaning the value must match to data type.
		/// </summary>
		protected override short StrictConvertScalarValue( object value ) {
			return MathUtils.ConvertAndRoundShort( value, Rounding );
		}

		/// <summary>
		/// Gets whether the data type has limits.
		/// </summary>
		public override bool HasLimits => true;

		/// <summary>
		/// Gets the maximum value.
		/// </summary>
		protected override short TypedMaximum => short.MaxValue;

		/// <summary>
		/// Gets the minimum value.
		/// </summary>
		protected override short TypedMinimum => short.MinValue;

		/// <summary>
		/// Resolves conversion the MOS verion of the data type.
		/// </summary>
		protected override bool TryParseTypedScalarImpl( string input, out short result ) {
			if( string.IsNullOrWhiteSpace( input ) ) {
				result = 0;
				return false;
			}
			if( short.TryParse( input, NumberStyles.Integer, CultureInfo.CurrentCulture, out result ) ) {
				return true;
			}
			input = RemoveHexSpecifier( input );

			return short.TryParse( input, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result );
		}
	}
}
