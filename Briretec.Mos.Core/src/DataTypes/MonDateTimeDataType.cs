using System;
using System.Globalization;
using NodaTime;
using NodaTime.Text;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.DataTypes {

	/// <summary>
	/// Represent a DateTime data type.
	/// </summary>
	public abstract class MonDateTimeDataType : MonTypedDataType<DateTime> {

		/// <summary>
		/// Creates a new <see cref="MonDateTimeDataType"/>.
		/// </summary>
		/// <param name="name">The name of the <see cref="MonDataType"/>.</param>  
		/// <param name="order">
		/// The order when sorting.
		/// This porperty is important to have unique value per type to detect if data type mapping is forced.
		/// </param>
		protected MonDateTimeDataType( string name, short order ) : base( name, order ) { }

		/// <summary>
		/// Gets whether the data type has limits.
		/// </summary>
		public override bool HasLimits => true;

		/// <summary>
		/// Gets whether the data type is either number type or number array type.
		/// </summary>
		public override bool IsNumberOrNumericArray => false;

		/// <summary>
		/// Gets whether the data type is either integer (no fraction) type or its array type.
		/// </summary>
		public override bool IsIntegerOrIntegerArray => false;

		/// <summary>
		/// Gets the maximum value.
		/// </summary>
		protected override DateTime TypedMaximum => MonDateTimeUtils.MaxUtc;

		/// <summary>
		/// Gets the minimum value.
		/// </summary>
		protected override DateTime TypedMinimum => MonDateTimeUtils.MinUtc;

		/// <summary>
		/// Gets the size (in bytes) of a single value.
		/// </summary>
		public override ushort GetSingleSize() {
			// A timestamp is stored as Unix milliseconds in an 8-byte LONG.
			return 8; // long.Length
		}

		/// <summary>
		/// Returns a representation of the value as bytes, the value must match the data type of the current instance.
		/// </summary>
		protected override byte[] SingleValueToBytes( object value ) {
			if( value == null ) {
				throw new ArgumentNullException( "value" );
			}
			DateTime dateTime;
			if( value is DateTime typedDateTime ) {
				// SpecifyKind relabels the kind without shifting the clock, so Local and
				// Unspecified times are treated as if they were already UTC.
				dateTime = System.DateTime.SpecifyKind( typedDateTime, DateTimeKind.Utc );
			}
			else if( value is Instant instant ) {
				dateTime = instant.ToDateTimeUtc();
			}
			else if( value is ZonedDateTime zonedDateTime ) {
				dateTime = zonedDateTime.ToDateTimeUtc();
			}
			else {
				dateTime = System.DateTime.SpecifyKind( Convert.ToDateTime( value ), DateTimeKind.Utc );
			}
			// Sub-millisecond precision is dropped. For example, 1.5 ms past a second stores as 1
			// ms.
			long timeStamp = Instant.FromDateTimeUtc( dateTime ).ToUnixTimeMilliseconds();
			return MonDataType.Long.GetBytes( timeStamp );
		}

		/// <summary>
		/// Returns an object representing the binary.
		/// </summary>
		protected override object SingleValueFromBytes( byte[] bytes ) {
			// This reverses SingleValueToBytes: the first 8 bytes are read as a Unix-millisecond
			// count and always come back as UTC.
			return Instant.FromUnixTimeMilliseconds( BitConverter.ToInt64( bytes, 0 ) ).ToDateTimeUtc();
		}

		/// <summary>
		/// Converts the value to the typed data type.
		/// The conversion is strict, meaning the value must match to data type.
		/// </summary>
		protected override DateTime StrictConvertScalarValue( object value ) {
			// Only DateTime, Instant and ZonedDateTime are accepted. Strings and numbers throw
			// InvalidCastException.
			switch( value ) {
				case DateTime dateTime:
					return System.DateTime.SpecifyKind( dateTime, DateTimeKind.Utc );
				case Instant instant:
					return instant.ToDateTimeUtc();
				case ZonedDateTime zonedDateTime:
					return zonedDateTime.ToDateTimeUtc();
			}
			throw new InvalidCastException();
		}

		/// <summary>
		/// Gets the default value when no explicit value is provided.
		/// </summary>
		protected override DateTime GetDefaultScalarValueCore() {
			return MonDateTimeUtils.MinUtc;
		}

		/// <summary>
		/// Parses the input (INVARIANTLY) string to DATETIME type value.
		/// The possible inputs are:
		/// 1. ISO 8601 dates (yyyy-MM-ddTHH:mm:ss.fffff tzh:tzm) (the best).
		/// 2. The native .NET format.
		/// </summary>
		protected override bool TryParseTypedScalarImpl( string input, out DateTime result ) {
			if( string.IsNullOrWhiteSpace( input ) ) {
				result = GetDefaultScalarValueCore();
				return false;
			}

			// 1. Use Noda Time.
			ParseResult<OffsetDateTime> pattern = OffsetDateTimePattern.Rfc3339.Parse( input );
			if( pattern.Success ) {
				OffsetDateTime value = pattern.Value;
				Instant instant = value.ToInstant();
				result = instant.ToDateTimeUtc();
				return true;
			}

			// 2. The input is not valid... Maybe we should normalize it.
			if( MonDateTimeUtils.TryParseRfc3339WithNormalization( input, 
																   out DateTimeOffset resultTime ) ) {
				result = resultTime.UtcDateTime;
				return true;
			}

			// 3. Use "graceful" parsing.
			if( System.DateTime.TryParse( input,
								   out DateTime dateTime) ) {
				// The lenient parse result is relabeled as UTC without any offset adjustment.
				result = System.DateTime.SpecifyKind( dateTime, DateTimeKind.Utc );
				return true;
			}
			result = GetDefaultScalarValueCore();
			return false;
		}

		/// <summary>
		/// Converts the given value to type value.
		/// The conversion is "smooth" meaning MOS will get as close as it can to the value.
		/// </summary>
		protected override DateTime SmoothConvertScalarValue( object value ) {
			if( value == null ) {
				return GetDefaultScalarValueCore();
			}
			// Even NaN values are numeric.
			if( MonMosUtils.IsNumeric( value ) ) {
				try {
					if( MonMosUtils.IsInteger( value ) ) {
						long intResult;
						if( value is ulong ) {
							ulong uLongResult = (ulong)value;
							// A ulong above long.MaxValue would overflow Convert.ToInt64, so it
							// saturates first and then clamps to TypedMaximum.
							if( uLongResult > long.MaxValue ) {
								intResult = long.MaxValue;
							}
							else {
								intResult = (long)uLongResult;
							}
						}
						else {
							intResult = Convert.ToInt64( value );
						}
						// The possible conversions are:
						// 1. Unix Epoch milliseconds (including unathentic at this case).
						// 2. Any long value in which the value is maximum (.99MaxValue, .99MinValue).
						// These are the most likely.
						if( intResult > unchecked( ( long.MaxValue / TimeSpan.TicksPerMillisecond ) ) ) {
							return TypedMaximum;
						}
						if( intResult < unchecked( ( long.MinValue / TimeSpan.TicksPerMillisecond ) ) ) {
							return TypedMinimum;
						}
						// Integers are read as Unix milliseconds, so 1000 gives 1970-01-01
						// 00:00:01 UTC.
						Instant unixInstant = Instant.FromUnixTimeMilliseconds( intResult );
						return unixInstant.ToDateTimeUtc();
					}
					else {
						// In this case, we want to detect exponential values...
						double doubleResult = Convert.ToDouble( value );
						if( double.IsFinite( doubleResult ) ) {
							if( doubleResult > unchecked( ( long.MaxValue / TimeSpan.TicksPerMillisecond ) ) ) {
								return TypedMaximum;
							}
							if( doubleResult < unchecked( ( long.MinValue / TimeSpan.TicksPerMillisecond ) ) ) {
								return TypedMinimum;
							}
							return MonDateTimeUtils.UnixEpoch.AddMilliseconds( doubleResult );
						}
						// NaN falls to TypedMinimum here, while only positive infinity gives
						// TypedMaximum.
						return double.IsPositiveInfinity( doubleResult ) ? TypedMaximum : TypedMinimum;
					}
				}
				catch( Exception ) {
					return GetDefaultScalarValueCore();
				}
			}

			// We should start dealing with smooth conversion, meaning conversion that is not exact.
			if( value is DateTime dateTime ) {
				return System.DateTime.SpecifyKind( dateTime, DateTimeKind.Utc );
			}
			if( value is Instant instant ) {
				return instant.ToDateTimeUtc();
			}
			if( value is ZonedDateTime zonedDateTime ) {
				return zonedDateTime.ToDateTimeUtc();
			}

			string text = value as string;
			if( text != null ) {

				// The text operation is the most complex of all. Lets look at the options:

				// 1. Handle INVARIANT implicit generic data... where is a long string separated by dot.
				DateTime typedResult;
				if( TryParseTypedScalar( text, out typedResult ) ) {
					return typedResult;
				}

				// 2. Handle explicit numeric value such 1111 which is unix epoch.
				long longResult;
				// Whole-number text is read as Unix milliseconds before the double and hex
				// attempts, so "255" is 255 ms and never hex 0x255.
				if( long.TryParse( text, out longResult ) ) {
					return SmoothConvertScalarValue( longResult );
				}

				// 3. Handle explicit numeric value such 123.34
				double doubleResult;
				if( double.TryParse( text, 
									 NumberStyles.Float | 
									 NumberStyles.Integer |
									 NumberStyles.AllowThousands,
									 CultureInfo.CurrentCulture, 
									 out doubleResult ) ) {
					return SmoothConvertScalarValue( doubleResult );
				}

				// 4. Detect boolean string value.
				bool boolResult;
				if( bool.TryParse( text, out boolResult ) ) {
					return SmoothConvertScalarValue( boolResult );
				}

				// 5. Finally try to convert HEX value to the target numeric value.
				ulong uLongResult;
				if( ulong.TryParse( RemoveHexSpecifier( text ), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uLongResult ) ) {
					return SmoothConvertScalarValue( uLongResult );
				}

				// If we must return the default value, we don't know how costumer want, maybe he want to get what is the default in case of smooth convertion.
				// Anyway, I think that the basic thought is: It is indeed default value but still the smoothing is used, usually this appears during the run-time.
				return GetDefaultScalarValueCore();
			}
			if( value is bool ) {
				bool typedValue = (bool)value;
				// Booleans map to the range ends: false gives TypedMinimum and true gives
				// TypedMaximum.
				return typedValue == false ? TypedMinimum : TypedMaximum;
			}
			return GetDefaultScalarValueCore();
		}
	}
}
