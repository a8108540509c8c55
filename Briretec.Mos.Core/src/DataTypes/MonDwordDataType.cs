using System;
using System.Globalization;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent a d-word data type = 32 bits of data, unsigned.
	/// </summary>
	public abstract class MonDwordDataType : MonNumericDataType<uint> {
		/// <summary>
		/// Creates a new dword data type.
		/// </summary>
		protected MonDwordDataType( string name, short order ) : base( name, order ) { }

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
			uint typedValue = MathUtils.ConvertAndRoundUInt( value, Rounding );
			return BitConverter.GetBytes( typedValue );
		}

		/// <summary>
		/// Returns an object representing the binary.
		/// </summary>
		protected override object SingleValueFromBytes( byte[] bytes ) {
			return BitConverter.ToUInt32( bytes, 0 );
		}

		/// <summary>
		/// Converts the value to the typed data type.
		/// The conversion is strict, meaning the value must match to data type.
		/// </summary>
		protected override uint StrictConvertScalarValue( object value ) {
			return MathUtils.ConvertAndRoundUInt( value, Rounding );
		}

		/// <summary>
		/// Gets whether the data type has limits.
		/// </summary>
		public override bool HasLimits => true;

		/// <summary>
		/// Gets the maximum value.
		/// </summary>
		protected override uint TypedMaximum => uint.MaxValue;

		/// <summary>
		/// Gets the minimum value.
		/// </summary>
		protected override uint TypedMinimum => uint.MinValue;

		/// <summary>
		/// Resolves conversion the MOS verion of the data type.
		/// </summary>
		protected override bool TryParseTypedScalarImpl( string input, out uint result ) {
			if( string.IsNullOrWhiteSpace( input ) ) {
				result = 0;
				return false;
			}
			if( uint.TryParse( input, NumberStyles.Integer, CultureInfo.CurrentCulture, out result ) ) {
				return true;
			}
			input = RemoveHexSpecifier( input );

			return uint.TryParse( input, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result );
		}
	}
}
