using System;
using System.Data.Common;
using System.Globalization;
using System.Text;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represent an ASCII string data type: one character per byte, with a variable size given by
	/// the number of elements of its address.
	/// </summary>
	public sealed class MonAsciiStringDataType : MonTypedDataType<string> {
		/// <summary>
		/// Creates a new string data type.
		/// </summary>
		public MonAsciiStringDataType() : base( STRING_DATA_TYPE_NAME, 23 ) { }

		/// <summary>
		/// Gets the length in bytes of a single character.
		/// </summary>
		public override ushort GetSingleSize() {
			return MonDataType.ONE_BYTE;
		}

		/// <summary>
		/// The length of a string is set by its address, not by the type.
		/// </summary>
		public override bool HasVariableSize => true;

		/// <summary>
		/// Returns the ASCII bytes of the text.
		/// </summary>
		protected override byte[] SingleValueToBytes( object value ) {
			if( value == null ) {
				throw new ArgumentNullException( "value" );
			}
			return Encoding.ASCII.GetBytes( StrictConvertScalarValue( value ) );
		}

		/// <summary>
		/// Reads the bytes as ASCII text; the zero bytes that pad the end of the buffer are dropped.
		/// </summary>
		protected override object SingleValueFromBytes( byte[] bytes ) {
			return Encoding.ASCII.GetString( bytes ).TrimEnd( '\0' );
		}

		/// <summary>
		/// Every value has a text, written with the invariant culture.
		/// </summary>
		protected override string StrictConvertScalarValue( object value ) {
			return value as string ?? Convert.ToString( value, CultureInfo.InvariantCulture );
		}

		/// <summary>
		/// As the strict conversion, but a date is written in the round-trip (ISO 8601) form, so
		/// that the DATETIME type reads it back; null gives the empty text.
		/// </summary>
		protected override string SmoothConvertScalarValue( object value ) {
			if( value == null ) {
				return GetDefaultScalarValueCore();
			}
			if( value is System.DateTime dateTime ) {
				return dateTime.ToString( "o", CultureInfo.InvariantCulture );
			}
			return StrictConvertScalarValue( value );
		}

		/// <summary>
		/// The default is the empty text, so that the CLR type can be read off the default value.
		/// </summary>
		protected override string GetDefaultScalarValueCore() {
			return string.Empty;
		}

		protected override string GetScalarValueFromReaderCore( DbDataReader reader, int ordinal ) {
			return StrictConvertScalarValue( reader.GetValue( ordinal ) );
		}

		protected override bool TryParseTypedScalarImpl( string input, out string result ) {
			result = input ?? GetDefaultScalarValueCore();
			return input != null;
		}

		public override bool HasLimits => false;

		/// <summary>
		/// Strings have no limits, so HasLimits is false and both bounds throw when read.
		/// </summary>
		protected override string TypedMaximum => throw new NotSupportedException();

		protected override string TypedMinimum => throw new NotSupportedException();

		public override bool IsArray => false;

		public override bool IsNumberOrNumericArray => false;

		public override bool IsIntegerOrIntegerArray => false;
	}
}
