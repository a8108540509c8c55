using System;
using System.Globalization;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent a long data type = 64 bits of data, signed.
	/// </summary>
	public abstract class MonLongDataType : MonNumericDataType<long> {
		/// <summary>
		/// Creates a new long data type.
		/// </summary>
		protected MonLongDataType( string name, short order ) : base( name, order ) { }

		/// <summary>
		/// Gets the length in bytes of a single value.
		/// </summary>
		public override ushort GetSingleSize() {
			return 4 * MonDataType.BYTES_PER_WORD;
		}

		/// <summary>
		/// Returns a representation of the value as bytes, the value must match the data type of the current instance.
		/// </summary>
		protected override byte[] SingleValueToBytes( object value ) {
			if( value == null ) {
				throw new ArgumentNullException( "value" );
			}
			long typedValue = MathUtils.ConvertAndRoundLong( value, Rounding );
			return BitConverter.GetBytes( typedValue );
		}

		/// <summary>
		/// Returns an object representing the binary.
		/// </summary>
		protected override object SingleValueFromBytes( byte[] bytes ) {
			return BitConverter.ToInt64( bytes, 0 );
		}

		/// <summary>
		/// Converts the value to the typed data type.
		/// The conversion is strict, meaning the value must match to data type.
		/// </summary>
		protected override long StrictConvertScalarValue( object value ) {
			return MathUtils.ConvertAndRoundLong( value, Rounding );
		}

		/// <summary>
		/// Gets whether the data type has limits.
		/// </summary>
		public override bool HasLimits => true;

		/// <summary>
		/// Gets the maximum value.
		/// </summary>
		protected override long TypedMaximum => long.MaxValue;

		/// <summary>
		/// Gets the minimum value.
		/// </summary>
		protected override long TypedMinimum => long.MinValue;

		/// <summary>
		/// Resolves conversion the MOS verion of the data type.
		/// </summary>
		protected override bool TryParseTypedScalarImpl( string input, out long result ) {
			if( string.IsNullOrWhiteSpace( input ) ) {
				result = 0;
				return false;
			}
			if( long.TryParse( input, NumberStyles.Integer, CultureInfo.CurrentCulture, out result ) ) {
				return true;
			}
			input = RemoveHexSpecifier( input );

			return long.TryParse( input, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result );
		}
	}
}
