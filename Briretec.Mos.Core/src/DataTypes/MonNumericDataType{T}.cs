using System;
using System.Globalization;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represents a typed MOS data type where the type is numeric.
	/// </summary>
	public abstract class MonNumericDataType<T> : MonTypedDataType<T> {

		/// <summary>
		/// Creates a new <see cref="MonNumericDataType{T}"/>.
		/// </summary>
		/// <param name="name">The name of the <see cref="MonDataType"/>.</param>  
		/// <param name="order">
		/// The order when sorting.
		/// This porperty is important to have unique value per type to detect if data type mapping is forced.
		/// </param>
		protected MonNumericDataType( string name, short order ) : base( name, order ) { }

		/// <summary>
		/// Values beyond the limits clamp to TypedMaximum or TypedMinimum, so 300.0 converted to
		/// BYTE gives 255. Only in-range values reach the strict conversion.
		/// </summary>
		private T SmoothThroughDouble( object value ) {
			try {
				double doubleResult = Convert.ToDouble( value );
				if( double.IsFinite( doubleResult ) ) {
					double typedMaximum = Convert.ToDouble( TypedMaximum );
					double typedMinimum = Convert.ToDouble( TypedMinimum );
					// The comparison is inclusive, so a value equal to the limit returns the exact
					// typed limit without going through rounding.
					if( doubleResult >= typedMaximum ) {
						return TypedMaximum;
					}
					if( doubleResult <= typedMinimum ) {
						return TypedMinimum;
					}
					return StrictConvertScalarValue( doubleResult );
				}

				// Since this is numeric, there is not other option than to check whether this is negative infinity or positive.
				// Anyway, if this is an integer.
				if( IsIntegerOrIntegerArray ) {
					// For integer types, infinity saturates to the limit and NaN gives the default
					// value.
					if( double.IsPositiveInfinity( doubleResult ) ) {
						return TypedMaximum;
					}
					if( double.IsNegativeInfinity( doubleResult ) ) {
						return TypedMinimum;
					}
					return GetDefaultScalarValueCore();
				}
				// For floating-point types, non-finite values are passed to the strict conversion
				// unchanged.
				return StrictConvertScalarValue( doubleResult );

			}
			catch {
				// Any conversion failure falls back to the default value, never an exception.
				return GetDefaultScalarValueCore();
			}
		}

		/// <summary>
		/// Converts the given value to type value.
		/// The conversion is "smooth" meaning MOS will get as close as it can to the value.
		/// Meaning:
		/// 1. Convert boolean to 0 or 1.
		/// 2. Convert a string to numeric value.
		/// 3. Convert DATETIME to numeric value.
		/// 4. Support conversion from hex string to any data type (for example hex 123 to float will be 291.
		/// 5. Support boolean (text) to numeric value.
		/// 6. Values outside the range of the data type are clamped to its limits.
		/// </summary>
		protected override T SmoothConvertScalarValue( object value ) {
			if( value == null ) {
				return GetDefaultScalarValueCore();
			}

			// Even NaN values are numeric.
			if( MonMosUtils.IsNumeric( value ) ) {
				// Since double is the maximum numeric value, this is the way we check it.
				if( value is double ) {
					double doubleResult = (double)value;
					return SmoothThroughDouble( doubleResult );
				}
				try {
					// Other numeric types are tried strictly first and fall back to clamping only
					// if the strict conversion throws.
					return StrictConvertScalarValue( value );
				}
				catch {
					return SmoothThroughDouble( value );
				}
			}

			if( value is System.DateTime ) {
				// Date time is an odd thing. We will convert it only from number and numeric implicit values, not from string.
				DateTime dateTimeValue = ( (DateTime)value );
				// A DATETIME becomes its Unix milliseconds, which then clamps to the target's
				// range. For example, a BYTE target almost always saturates to 255.
				long numberValue = MonDateTimeUtils.ToUnixMilliseconds( dateTimeValue );
				return SmoothConvertScalarValue( numberValue );
			}

			string text = value as string;
			if( text != null ) {

				// The text operation is the most complex of all. Lets look at the options:

				// 1. Handle INVARIANT implicit numeric data... where is a long string separated by dot.
				T typedResult;
				// The type's own parser is tried first, so integer types accept plain hex such as
				// "FF" at this step, before the double parsing below.
				if( TryParseTypedScalar( text, out typedResult ) ) {
					return typedResult;
				}

				// 2. Handle explicit numeric value such 123.34
				double doubleResult;
				// The current-culture double parse is tried before the invariant parse, so a
				// culture using a decimal comma reads "1,5" as 1.5.
				if( double.TryParse( text, NumberStyles.Float, CultureInfo.CurrentCulture, out doubleResult ) ) {
					return SmoothThroughDouble( doubleResult );
				}

				// 3. Parse any numeric value with exponent, for example e+10
				if( double.TryParse( text, NumberStyles.Float |
										   NumberStyles.Integer |
										   NumberStyles.AllowThousands,
									 CultureInfo.InvariantCulture,
									 out doubleResult ) ) {
					return SmoothThroughDouble( doubleResult );
				}

				// 4. Detect whether the value is formatted as date time
				DateTime dateResult;
				if( System.DateTime.TryParse( text, out dateResult ) ) {
					return SmoothConvertScalarValue( dateResult );
				}

				// A current-culture value with thousands separators, such as "1.000,5", is read only
				// after the invariant and date parses.
				if( double.TryParse( text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out doubleResult ) ) {
					return SmoothThroughDouble( doubleResult );
				}

				// 5. Detect boolean string value.
				bool boolResult;
				// "true" converts to 1 and "false" to 0 through the bool branch below.
				if( bool.TryParse( text, out boolResult ) ) {
					return SmoothConvertScalarValue( boolResult );
				}

				// 6. Finally try to convert HEX value to the target numeric value.
				ulong uLongResult;
				// Hex is the last resort. "123" never reaches it because decimal parsing succeeds
				// first, while "0x7B" reaches it and gives 123.
				if( ulong.TryParse( RemoveHexSpecifier( text ), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uLongResult ) ) {
					return SmoothThroughDouble( uLongResult );
				}

				// If we must return the default value, we don't know how costumer want, maybe he want to get what is the default in case of smooth convertion.
				// Anyway, I think that the basic thought is: It is indeed default value but still the smoothing is used, usually this appears during the run-time.
				return GetDefaultScalarValueCore();
			}

			// Note that the value could be boolean! But there is only one way to convert it.
			if( value is bool ) {
				bool typedValue = (bool)value;
				// True converts to 1 and false to 0, using the type's own strict conversion.
				return typedValue == false ? StrictConvertScalarValue( 0 ) : StrictConvertScalarValue( 1 );
			}
			return GetDefaultScalarValueCore();
		}

		/// <summary>
		/// Gets whether the data type is either number type or number array type.
		/// </summary>
		public sealed override bool IsNumberOrNumericArray => true;

		/// <summary>
		/// Gets whether the data type is either integer (no fraction) type or its array type.
		/// </summary>
		public override bool IsIntegerOrIntegerArray => MonMosUtils.IsInteger( GetDefaultScalarValueCore() );

		/// <summary>
		/// Gets the rounding mode of the data type.
		/// </summary>
		protected MidpointRounding Rounding {
			get {
				return MidpointRounding.AwayFromZero;
			}
		}
	}
}
