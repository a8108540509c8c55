using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.DataTypes {
	/// <summary>
	/// Represents an MON data type which can be scalar or array.
	/// </summary>
	public abstract class MonDataType : IComparable<MonDataType>, IEquatable<MonDataType> {
		#region Sizes

		/// <summary>
		/// Size of boolean type in bytes.
		/// </summary>
		public const ushort BOOLEAN_SIZE = 1;
		/// <summary>
		/// The size of a single byte.
		/// </summary>
		public const ushort ONE_BYTE = 1;
		/// <summary>
		/// The size of a single word.
		/// </summary>
		public const ushort ONE_WORD = 1;

		/// <summary>
		/// The bit count in a word.
		/// </summary>
		public const ushort BYTES_PER_WORD = 2;
		/// <summary>
		/// The bit count in a single byte.
		/// </summary>
		public const ushort BITS_PER_BYTE = 8;

		#endregion

		#region Types Names

		/// <summary>
		/// The postfix of an array data type.
		/// </summary>
		public const string ARRAY_DATA_TYPE_POSTFIX = "[]";

		/// <summary>
		/// Name of BOOLEAN data type.
		/// </summary>
		public const string BOOLEAN_DATA_TYPE_NAME = "BOOLEAN";

		/// <summary>
		/// Name of BYTE data type.
		/// </summary>
		public const string BYTE_DATA_TYPE_NAME = "BYTE";

		/// <summary>
		/// Name of WORD data type.
		/// </summary>
		public const string WORD_DATA_TYPE_NAME = "WORD";

		/// <summary>
		/// Name of INTEGER data type.
		/// </summary>
		public const string INT_DATA_TYPE_NAME = "INT";

		/// <summary>
		/// Name of D_WORD data type.
		/// </summary>
		public const string DWORD_DATA_TYPE_NAME = "DWORD";

		/// <summary>
		/// Name of D_INTEGER data type.
		/// </summary>
		public const string DINT_DATA_TYPE_NAME = "DINT";

		/// <summary>
		/// Name of FLOAT data type.
		/// </summary>
		public const string FLOAT_DATA_TYPE_NAME = "FLOAT";

		/// <summary>
		/// Name of DOUBLE data type.
		/// </summary>
		public const string DOUBLE_DATA_TYPE_NAME = "DOUBLE";

		/// <summary>
		/// Name of STRING data type.
		/// </summary>
		public const string STRING_DATA_TYPE_NAME = "STRING";

		/// <summary>
		/// Name of LONG data type.
		/// </summary>
		public const string LONG_DATA_TYPE_NAME = "LONG";

		/// <summary>
		/// Name of Q_WORD data type.
		/// </summary>
		public const string QWORD_DATA_TYPE_NAME = "QWORD";

		/// <summary>
		/// Name of DATETIME data type.
		/// </summary>
		public const string DATETIME_DATA_TYPE_NAME = "DATETIME";
		#endregion

		#region Data-Types

		/// <summary>
		/// BOOLEAN type.
		/// </summary>
		public static readonly MonScalarBooleanDataType Boolean = new MonScalarBooleanDataType();

		/// <summary>
		/// BOOLEAN array type.
		/// </summary>
		public static readonly MonArrayBooleanDataType BooleanArray = new MonArrayBooleanDataType();

		/// <summary>
		/// BYTE type.
		/// </summary>
		public static readonly MonScalarByteDataType Byte = new MonScalarByteDataType();

		/// <summary>
		/// BYTE array type.
		/// </summary>
		public static readonly MonArrayByteDataType ByteArray = new MonArrayByteDataType();

		/// <summary>
		/// DOUBLE type.
		/// </summary>
		public static readonly MonScalarDoubleDataType Double = new MonScalarDoubleDataType();

		/// <summary>
		/// DOUBLE array type.
		/// </summary>
		public static readonly MonArrayDoubleDataType DoubleArray = new MonArrayDoubleDataType();

		/// <summary>
		/// D_WORD type.
		/// </summary>
		public static readonly MonScalarDwordDataType DWord = new MonScalarDwordDataType();

		/// <summary>
		/// D_WORD array type.
		/// </summary>
		public static readonly MonArrayDwordDataType DWordArray = new MonArrayDwordDataType();

		/// <summary>
		/// FLOAT type.
		/// </summary>
		public static readonly MonScalarFloatDataType Float = new MonScalarFloatDataType();

		/// <summary>
		/// FLOAT array type.
		/// </summary>
		public static readonly MonArrayFloatDataType FloatArray = new MonArrayFloatDataType();


		/// <summary>
		/// D_INTEGER type.
		/// </summary>
		public static readonly MonScalarDintDataType DInt = new MonScalarDintDataType();

		/// <summary>
		/// D_INTEGER array type.
		/// </summary>
		public static readonly MonArrayDintDataType DIntArray = new MonArrayDintDataType();

		/// <summary>
		/// INTEGER type.
		/// </summary>
		public static readonly MonScalarIntDataType Int = new MonScalarIntDataType();

		/// <summary>
		/// INTEGER array type.
		/// </summary>
		public static readonly MonArrayIntDataType IntArray = new MonArrayIntDataType();

		/// <summary>
		/// WORD type.
		/// </summary>
		public static readonly MonScalarWordDataType Word = new MonScalarWordDataType();

		/// <summary>
		/// WORD array type.
		/// </summary>
		public static readonly MonArrayWordDataType WordArray = new MonArrayWordDataType();

		/// <summary>
		/// STRING type.
		/// </summary>
		public static readonly MonAsciiStringDataType String = new MonAsciiStringDataType();

		/// <summary>
		/// LONG type.
		/// </summary>
		public static readonly MonScalarLongDataType Long = new MonScalarLongDataType();

		/// <summary>
		/// LONG array type.
		/// </summary>
		public static readonly MonArrayLongDataType LongArray = new MonArrayLongDataType();

		/// <summary>
		/// Q_WORD type.
		/// </summary>
		public static readonly MonScalarQwordDataType QWord = new MonScalarQwordDataType();

		/// <summary>
		/// Q_WORD array type.
		/// </summary>
		public static readonly MonArrayQwordDataType QWordArray = new MonArrayQwordDataType();

		/// <summary>
		/// DATETIME type.
		/// </summary>
		public static readonly MonScalarDateTimeDataType DateTime = new MonScalarDateTimeDataType();

		/// <summary>
		/// DATETIME array type.
		/// </summary>
		public static readonly MonArrayDateTimeDataType DateTimeArray = new MonArrayDateTimeDataType();

		/// <summary>
		/// All the data types by name dictionary.
		/// </summary>
		public static readonly Dictionary<string, MonDataType> DataTypes = new MonDataType[]
		{
			Boolean,Byte,Double,DWord,Float,DInt,Int,String,Word,Long,QWord,DateTime,
			BooleanArray,ByteArray,DoubleArray,DWordArray,FloatArray,DIntArray,IntArray,WordArray,LongArray,QWordArray,DateTimeArray }.ToDictionary(x => x.Name, StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// All the data types in ascending order.
		/// </summary>
		public static readonly IEnumerable<MonDataType> DataTypesByAscending = DataTypes.Values.ToDictionary(x => x.Order)
																						.Select(x => x.Value)
																						.OrderBy(x => x.Order)
																						.ToList();

		/// <summary>
		/// All the numeric data types dictionary.
		/// </summary>
		public static readonly Dictionary<string, MonDataType> NumericDataTypes = new MonDataType[]
			{
				Boolean,Byte,Double,DWord,Float,DInt,Int,String,Word,Long,QWord,DateTime,
				BooleanArray,ByteArray,DoubleArray,DWordArray,FloatArray,DIntArray,IntArray,WordArray,LongArray,QWordArray,DateTimeArray
			}.Where(x => x.IsNumberOrNumericArray)
			 .ToDictionary(x => x.Name, StringComparer.OrdinalIgnoreCase);

		#endregion

		/// <summary>
		/// Holds the name used as the key in DataTypes, which is looked up ignoring case, so two
		/// types must never have names that differ only in case or ToDictionary throws during
		/// static initialization.
		/// </summary>
		private readonly string _name;

		/// <summary>
		/// Gets the name of the data type.
		/// </summary>
		[JsonIgnore]
		public string Name => _name;

		/// <summary>
		/// Gets the sorting order.
		/// </summary>
		[JsonIgnore]
		public short Order { get; }

		/// <summary>
		/// Returns a representation of the value as bytes, the value must match the data type of the current instance.
		/// </summary>
		protected abstract byte[] SingleValueToBytes( object value );

		/// <summary>
		/// Returns an object representing the binary of a single value.
		/// </summary>
		protected abstract object SingleValueFromBytes( byte[] bytes );

		/// <summary>
		/// Gets typed array of specific length.
		/// </summary>
		protected abstract Array GetTypedArray( int length );

		/// <summary>
		/// Gets the length in bytes of a single value.
		/// </summary>
		public abstract ushort GetSingleSize();


		/// <summary>
		/// Gets whether this is array or scalar type.
		/// </summary>
		[JsonIgnore]
		public virtual bool HasVariableSize => false;

		/// <summary>
		/// Gets whether the value of the current data type has limits. Usually they are numeric values and limit by their <see cref="Maximum"/> and <see cref="Minimum"/> properties.
		/// </summary>
		[JsonIgnore]
		public abstract bool HasLimits { get; }

		/// <summary>
		/// Gets the maximum value of the current instance.
		/// This value is effecting if <see cref="HasLimits"/> is true.
		/// </summary>
		[JsonIgnore]
		public abstract IComparable Maximum { get; }

		/// <summary>
		/// Gets the minimum value of the current instance.
		/// This value is effecting if <see cref="HasLimits"/> is true.
		/// </summary>
		[JsonIgnore]
		public abstract IComparable Minimum { get; }

		/// <summary>
		/// Gets whether the data type is array type.
		/// </summary>
		[JsonIgnore]
		public abstract bool IsArray { get; }


		/// <summary>
		/// Gets whether the data type is either number type or number array type.
		/// </summary>
		[JsonIgnore]
		public abstract bool IsNumberOrNumericArray { get; }

		/// <summary>
		/// Gets whether the data type is either integer (no fraction) type or its array type.
		/// </summary>
		[JsonIgnore]
		public abstract bool IsIntegerOrIntegerArray { get; }

		/// <summary>
		/// Creates a new <see cref="MonDataType"/>.
		/// </summary>
		/// <param name="name">The name of the <see cref="MonDataType"/>.</param>  
		/// <param name="order">
		/// The order when sorting.
		/// This porperty is important to have unique value per type to detect if data type mapping is forced.
		/// </param>
		protected MonDataType( string name, short order ) {
			// A blank name would make the type unreachable through the DataTypes lookup, so it is
			// rejected at construction.
			if( string.IsNullOrWhiteSpace( name ) ) {
				throw new ArgumentException( nameof( name ) );
			}
			// Order is also the hash code and the sort key, and DataTypesByAscending keys a
			// dictionary by it, so each type needs a distinct order or static initialization
			// throws.
			_name = name;
			Order = order;
		}

		/// <summary>
		/// Removed a hex prefix from the given text.
		/// </summary>
		protected string RemoveHexSpecifier( string text ) {
			// Null and empty text are returned unchanged. Only one prefix is stripped, so "#0x1F"
			// becomes "0x1F".
			if( ( text?.Length ?? 0 ) > 0 ) {
				if( text[0] == '#' ) {
					return text.Substring( 1 );
				}
				// Both prefixes are two characters long and matched ignoring case, so "0X1f" and
				// "&H1f" both become "1f".
				if( text.StartsWith( "0x", StringComparison.OrdinalIgnoreCase ) ||
					text.StartsWith( "&h", StringComparison.OrdinalIgnoreCase ) ) {
					return text.Substring( 2 );
				}
			}
			return text;
		}

		/// <summary>
		/// Returns the <see cref="Type"/> of the data type (composed by the provider.).
		/// </summary>
		public Type GetClrType() {
			// The CLR type comes from the runtime type of the default value, so array types report
			// their typed array type, for example int[] for DINT[].
			return GetDefaultValue().GetType();
		}

		/// <summary>
		/// Returns the <see cref="Type"/> of a single data type by the <see cref="IsArray"/> property.
		/// For array types it returns the single data type, for scalar types it returns its type.
		/// </summary>
		public Type GetScalarType() {
			// For array types this gives the element type, because the default single value is
			// always a scalar.
			return GetDefaultSingleValue().GetType();
		}

		/// <summary>
		/// Returns the default scalar (single) value of the data type.
		/// </summary>
		public abstract object GetDefaultSingleValue();

		/// <summary>
		/// Converts the given bytes to typed value, this is common method of single and array type.
		/// </summary>
		public abstract object ConvertScalarValueFrom( object value, bool strict );

		/// <summary>
		/// Returns a representation of the value as bytes, the value must match the data type of the current instance.
		/// The operation is applied onto each scalar in array.
		/// </summary>
		public virtual byte[] GetBytes( object value ) {
			// Each element is encoded on its own and written at i * GetSingleSize(). For example,
			// 3 DINT values fill 12 bytes, with the element at index 2 starting at offset 8.
			if( IsArray ) {
				Array typedValue = (Array)value;

				// An empty array produces an empty buffer.
				byte[] buffer = new byte[ GetSingleSize() * typedValue.Length ];

				for( int i = 0; i < typedValue.Length; i++ ) {
					int offset = i * GetSingleSize();
					// This assumes SingleValueToBytes returns exactly GetSingleSize() bytes. A
					// longer result would overrun into the next slot.
					MonCollectionUtils.CopyToEx( SingleValueToBytes( typedValue.GetValue( i ) ),
												 0,
												 buffer,
												 offset );
				}

				return buffer;
			}
			return SingleValueToBytes( value );
		}

		/// <summary>
		/// Splits the bytes by the given size.
		/// The maximum number of items in each array is the value <see cref="size"/>.
		/// In addition the last data buffer size is as much as needed to fill the collection.
		/// </summary>
		public static IEnumerable<byte[]> SplitBytes( byte[] src, ushort size ) {
			// A source that is not a whole number of elements is rejected rather than truncated.
			// For example, 10 bytes with size 4 throws. A size of zero throws
			// DivideByZeroException here.
			if( src.Length % size != 0 ) {
				throw new ArgumentException( nameof( src ) );
			}

			int count = src.Length / size;

			// This is an iterator, so the length check runs only when enumeration starts, not when
			// SplitBytes is called.
			for( int i = 0 ; i < count ; ++i ) {
				byte[] buffer = new byte[size];
				Buffer.BlockCopy( src, i * size, buffer, 0, size );

				yield return buffer;
			}
		}

		/// <summary>
		/// Gets the default value of the data type. The value can be single or array of a single type, by the <see cref="IsArray"/> property value.
		/// </summary>
		public abstract object GetDefaultValue();

		/// <summary>
		/// Returns the MOS data type of the given .NET type.
		/// </summary>
		public static MonDataType FindDataType( Type clrType ) {
			// Scalar and array types have different CLR types, so each maps to exactly one entry.
			// Any type with no match throws.
			foreach( KeyValuePair<string, MonDataType> pair in DataTypes ) {
				if( pair.Value.GetClrType() == clrType ) {
					return pair.Value;
				}
			}
			throw new ArgumentOutOfRangeException( nameof( clrType ) );
		}

		/// <summary>
		/// Returns an object representing the binary.
		/// </summary>
		/// <param name="bytes">The bytes to convert.</param>
		public virtual object GetValue( byte[] bytes ) {
			if( IsArray ) {
				// The element count is computed before SplitBytes validates the length, so a
				// partial trailing element makes the loop throw instead of returning a shorter
				// array.
				ushort singleSize = GetSingleSize();
				int numberOfElements = bytes.Length / singleSize; // What was left is the numbers of elements in the array.
				Array typedArray = GetTypedArray( numberOfElements );

				int i = 0;
				foreach( byte[] singleValueAsBytes in SplitBytes( bytes, singleSize ) ) {
					object singleValue = SingleValueFromBytes( singleValueAsBytes );
					typedArray.SetValue( singleValue, i );
					i++;
				}
				return typedArray;
			}
			return SingleValueFromBytes( bytes );
		}

		/// <summary>
		/// Converts the given value to type value. This method is used for general purpose conversion between MOS data types.
		/// </summary>
		/// <param name="value">The value to convert.</param>
		/// <param name="strict">
		/// Indicates whether the operation should be strict or smooth.
		/// Strict is when an exception is thrown in case the given type is not compatible with the given value.
		/// Smooth should be as close as possible to the value, For example converting DATETIME to integer will succeed.
		/// </param>
		public object ConvertValueFrom( object value, bool strict ) {
			// Null converts to the default value in both strict and smooth modes, and is never
			// rejected.
			if( value == null ) {
				return GetDefaultValue();
			}
			if( strict ) {
				// In strict mode, failures propagate to the caller, and array types accept only
				// IList input.
				if( IsArray ) {
					IList oldValue = value as IList;
					if( oldValue != null ) {
						int index = 0;
						Array newValue = GetTypedArray( oldValue.Count );
						foreach( object item in oldValue ) {
							newValue.SetValue( ConvertScalarValueFrom( item, true ), index );
							index++;
						}
						return newValue;
					}
					else {
						throw new ArgumentException( "The value is not an array" );
					}
				}
				else {
					return ConvertScalarValueFrom( value, true );
				}
			}
			// In smooth mode, any failure, including one on a single array element, makes the
			// whole result the default value.
			try {
				if( IsArray ) {
					if( value is IList oldValue ) {
						Array newValue = GetTypedArray( oldValue.Count );
						for( int i = 0 ; i < oldValue.Count ; i++ ) {
							object checkedValue = ConvertScalarValueFrom( oldValue[i], false );
							newValue.SetValue( checkedValue, i );
						}
						return newValue;
					}
					else {
						// A scalar assigned to an array type becomes a one-element array.
						Array newValue = GetTypedArray( 1 );
						newValue.SetValue( ConvertScalarValueFrom( value, false ), 0 );
						return newValue;
					}
				}
				else {
					// A list assigned to a scalar type keeps only its first item. An empty list
					// gives the default value.
					if( value is IList oldValue ) {
						return oldValue.Count > 0 ? ConvertScalarValueFrom( oldValue[0], false )
												 : GetDefaultValue();
					}
					else {
						return ConvertScalarValueFrom( value, false );
					}
				}
			}
			catch {
				return GetDefaultValue();
			}
		}

		/// <summary>
		/// Gets a value returned from DB.
		/// </summary>
		/// <param name="reader">The DB reader.</param>
		/// <param name="ordinal">The index of the requiered column value.</param>
		public abstract object GetValueFromReader( DbDataReader reader, int ordinal );

		/// <summary>
		/// Indicates whether the <see cref="MonDataType"/> instance is equal to the specified <see cref="MonDataType"/> instance.
		/// </summary>
		public bool Equals( MonDataType other ) {
			// Two types are equal when their runtime classes match, so instances of the same class
			// are interchangeable.
			if( other == null ) {
				return false;
			}
			return GetType() == other.GetType();
		}

		/// <summary>
		/// Indicates whether the <see cref="MonDataType"/> instance is equal to the specified object.
		/// </summary>
		public sealed override bool Equals( object obj ) {
			MonDataType other = obj as MonDataType;
			if( other == null ) {
				return false;
			}
			return Equals( other );
		}

		/// <summary>
		/// Gets a GetHashCode value.
		/// </summary>
		public sealed override int GetHashCode() {
			// Order is unique per type, so it works as a stable hash that stays consistent with
			// the class-based equality.
			return Order;
		}

		/// <summary>
		/// Indicates whether the two instances of <see cref="MonDataType"/> are equal.
		/// </summary>
		public static bool operator ==( MonDataType a, MonDataType b ) {
			// The null checks go through object.Equals so this does not call the operator again
			// and recurse. Two nulls are equal.
			if( ReferenceEquals( a, null ) || ReferenceEquals( b, null ) ) {
				return Equals( a, b );
			}
			return a.Equals( b );
		}

		/// <summary>
		/// Indicates whether the two instances of <see cref="MonDataType"/> are not equal.
		/// </summary>
		public static bool operator !=( MonDataType a, MonDataType b ) {
			if( ReferenceEquals( a, null ) || ReferenceEquals( b, null ) ) {
				return !Equals( a, b );
			}
			return !a.Equals( b );
		}

		/// <summary>
		/// Compares the current <see cref="MonDataType"/> with another object of the same type and returns a value that indicates whether the current <see cref="MonDataType"/> precedes, follows, or occurs in the same position in the sort order as the other object.
		/// </summary>
		public int CompareTo( MonDataType other ) {
			// Null sorts before every type.
			if( other == null ) {
				return 1;
			}
			return Order.CompareTo( other.Order );
		}
	}
}
