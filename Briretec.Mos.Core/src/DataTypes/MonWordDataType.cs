using System;
using System.Globalization;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent a word data type = 16 bits of data, unsigned.
	/// </summary>
	public abstract class MonWordDataType : MonNumericDataType<ushort> {
		/// <summary>
		/// Creates a new word data type.
		/// </summary>
		protected MonWordDataType( string name, short order ) : base( name, order ) { }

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
			ushort typedValue = MathUtils.ConvertAndRoundUShort( value, Rounding );
			return BitConverter.GetBytes( typedValue );
		}

		/// <summary>
		/// Returns an object representing the binary.
		/// </summary>
		protected override object SingleValueFromBytes( byte[] bytes ) {
			return BitConverter.ToUInt16( bytes, 0 );
		}

		/// <summary>
		/// Converts the value to the typed data type.
		/// The conversion is strict, meaning the value must match to data type.
		/// </summary>
		protected override ushort StrictConvertScalarValue( object value ) {
			return MathUtils.ConvertAndRoundUShort( value, Rounding );
		}

		/// <summary>
		/// Gets whether the data type has limits.
		/// </summary>
		public override bool HasLimits => true;

		/// <summary>
		/// Gets the maximum value.
		/// </summary>
		protected override ushort TypedMaximum => ushort.MaxValue;

		/// <summary>
		/// Gets the minimum value.
		/// </summary>
		protected override ushort TypedMinimum => ushort.MinValue;

		/// <summary>
		/// Resolves conversion the MOS verion of the data type.
		/// </summary>
		protected override bool TryParseTypedScalarImpl( string input, out ushort result ) {
			if( string.IsNullOrWhiteSpace( input ) ) {
				result = 0;
				return false;
			}
			if( ushort.TryParse( input, NumberStyles.Integer, CultureInfo.CurrentCulture, out result ) ) {
				return true;
			}
			input = RemoveHexSpecifier( input );

			return ushort.TryParse( input, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result );
		}
	}
}
