using System;
using System.Globalization;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent byte data type = 8 bits of data.
	/// This data usually used for Modbus Driver.
	/// </summary>
	public abstract class MonByteDataType : MonNumericDataType<byte> {

		/// <summary>
		/// Creates a new byte data type.
		/// </summary>
		/// <param name="name">The name of the <see cref="MonArrayByteDataType"/>.</param>  
		/// <param name="order">
		/// The order when sorting.
		/// This porperty is important to have unique value per type to detect if data type mapping is forced.
		/// </param>
		protected MonByteDataType( string name, short order ) : base( name, order ) { }

		/// <summary>
		/// Gets the length in bytes of a single value.
		/// </summary>
		public override ushort GetSingleSize() {
			// Each BYTE occupies one byte, so a BYTE[] value serializes to exactly its element
			// count in bytes.
			return MonDataType.ONE_BYTE;
		}

		/// <summary>
		/// Returns a representation of the value as bytes, the value must match the data type of the current instance.
		/// </summary>
		protected override byte[] SingleValueToBytes( object value ) {
			if( value == null ) {
				throw new ArgumentNullException( "value" );
			}
			// Non-byte values are rounded away from zero using Rounding before encoding.
			// Out-of-range handling is left to MathUtils.
			byte convertedValue = MathUtils.ConvertAndRoundByte( value, Rounding );
			return new[] { convertedValue };
		}

		/// <summary>
		/// Returns an object representing the binary.
		/// </summary>
		protected override object SingleValueFromBytes( byte[] bytes ) {
			// Only the first byte is read; any further bytes are ignored.
			return bytes[0];
		}

		/// <summary>
		/// Converts the value to the typed data type.
		/// The conversion is strict, meaning the value must match to data type.
		/// </summary>
		protected override byte StrictConvertScalarValue( object value ) {
			return MathUtils.ConvertAndRoundByte( value, Rounding );
		}

		/// <summary>
		/// Gets whether the data type has limits.
		/// </summary>
		public override bool HasLimits => true;

		/// <summary>
		/// Gets the maximum value.
		/// </summary>
		protected override byte TypedMaximum => byte.MaxValue;

		/// <summary>
		/// Gets the minimum value.
		/// </summary>
		protected override byte TypedMinimum => byte.MinValue;

		/// <summary>
		/// Resolves conversion the MOS verion of the data type.
		/// </summary>
		protected override bool TryParseTypedScalarImpl( string input, out byte result ) {
			if( string.IsNullOrWhiteSpace( input ) ) {
				result = 0;
				return false;
			}
			// Decimal text is tried first using the current culture, so "10" means ten, not hex
			// 0x10.
			if( byte.TryParse( input, NumberStyles.Integer, CultureInfo.CurrentCulture, out result ) ) {
				return true;
			}
			// If decimal parsing fails, the text is retried as hex without its prefix. For
			// example, "0xFF" gives 255 and "FF" also gives 255.
			input = RemoveHexSpecifier( input );

			return byte.TryParse( input, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result );
		}
	}
}
