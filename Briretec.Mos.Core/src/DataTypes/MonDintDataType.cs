using System;
using System.Globalization;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent a d-int data type = 32 bits of data, signed (using windows calc).
	/// This data usually used for Allied Block and Modbus Driver.
	/// </summary>
	public abstract class MonDintDataType : MonNumericDataType<int> {
		/// <summary>
		/// Creates a new d-int data type.
		/// </summary>
		/// <param name="name">The name of the <see cref="MonDataType"/>.</param>  
		/// <param name="order">
		/// The order when sorting.
		/// This porperty is important to have unique value per type to detect if data type mapping is forced.
		/// </param>
		protected MonDintDataType( string name, short order ) : base( name, order ) { }

		/// <summary>
		/// Gets the length in bytes of a single value.
		/// </summary>
		public override ushort GetSingleSize() {
			// A DINT is two words, 4 bytes in total, in the platform's byte order from
			// BitConverter.
			return 2 * MonDataType.BYTES_PER_WORD;
		}

		/// <summary>
		/// Returns a representation of the value as bytes, the value must match the data type of the current instance.
		/// </summary>
		protected override byte[] SingleValueToBytes( object value ) { 
			if( value == null ) {
				throw new ArgumentNullException( "value" );
			}
			// Fractions are rounded away from zero, so 2.5 becomes 3 and -2.5 becomes -3.
			int intValue = MathUtils.ConvertAndRoundInt( value, Rounding );
			return BitConverter.GetBytes( intValue );
		}

		/// <summary>
		/// Returns an object representing the binary.
		/// </summary>
		protected override object SingleValueFromBytes( byte[] bytes ) {
			// Only the first 4 bytes are read.
			return BitConverter.ToInt32( bytes, 0 );
		}

		/// <summary>
		/// Converts the value to the typed data type.
		/// The conversion is strict, meaning the value must match to data type.
		/// </summary>
		protected override int StrictConvertScalarValue( object value ) {
			return MathUtils.ConvertAndRoundInt( value, Rounding );
		}

		/// <summary>
		/// Gets whether the data type has limits.
		/// </summary>
		public override bool HasLimits => true;

		/// <summary>
		/// Gets the maximum value.
		/// </summary>
		protected override int TypedMaximum => int.MaxValue;

		/// <summary>
		/// Gets the minimum value.
		/// </summary>
		protected override int TypedMinimum => int.MinValue;

		/// <summary>
		/// Resolves conversion the MOS verion of the data type.
		/// </summary>
		protected override bool TryParseTypedScalarImpl( string input, out int result ) {
			if( string.IsNullOrWhiteSpace( input ) ) {
				result = 0;
				return false;
			}
			// Decimal text is tried first, so "10" means ten.
			if( int.TryParse( input, NumberStyles.Integer, CultureInfo.CurrentCulture, out result ) ) {
				return true;
			}
			input = RemoveHexSpecifier( input );

			// Hex text is parsed as the 32-bit pattern, so "FFFFFFFF" gives -1.
			return int.TryParse( input, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result );
		}
	}
}
