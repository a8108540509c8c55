/*
 * Converts between S7 type alias strings and MonDataType values, and turns a fixed-size scalar
 * type into its array type. Parsing accepts short and long aliases in any letter case, while
 * formatting always returns the long form in upper case. An alias produced by
 * ThrowOrGetDataTypeAlias parses back to a type of the same kind. Input with no mapping throws
 * instead of falling back to a default type.
 */
using System;
using System.Globalization;
using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Devices.S7.Addresses
{
    /// <summary>
    /// Provides a mapper for S7 data types from / to Mon data types.
    /// </summary>
    public static class MonS7StringDataTypeMapper
    {
        /// <summary>
        /// Gets MonDataType based on specified data type alias.
        /// </summary>
        /// <param name="typeAlias">The data type alias.</param>
        /// <returns>The suitable type.</returns>
        /// <exception cref="System.ArgumentNullException">typeAlias</exception>
        /// <exception cref="System.NotSupportedException">typeAlias</exception>
        public static MonDataType ThrowOrGetDataTypeFrom(string typeAlias)
        {
            // A null alias is rejected before parsing, so no MonDataType is ever guessed for it.
            if (typeAlias == null)
            {
                throw new System.ArgumentNullException();
            }

            // Parsing ignores case, so "dbx" and "DBX" both match. An alias that is no member
            // name throws.
            if (!Enum.TryParse(typeAlias, true, out MonS7DataTypeAliases type))
            {
                throw new System.NotSupportedException();
            }

            // Enum.TryParse also accepts numeric strings, so a number can land here as any enum
            // value; values with no case below fall to the default branch and throw.
            switch (type)
            {
                case MonS7DataTypeAliases.X:
                    return MonDataType.Boolean;

                // Dbx and X both give Boolean, but the reverse mapping only ever yields X.
                case MonS7DataTypeAliases.Dbx:
                    return MonDataType.Boolean;

                // Short and long aliases share one result, for example "b" and "BYTE" both give
                // Byte.
                case MonS7DataTypeAliases.B:
                case MonS7DataTypeAliases.Byte:
                    return MonDataType.Byte;

                case MonS7DataTypeAliases.W:
                case MonS7DataTypeAliases.Word:
                    return MonDataType.Word;

                case MonS7DataTypeAliases.I:
                case MonS7DataTypeAliases.Int:
                    return MonDataType.Int;

                case MonS7DataTypeAliases.Dw:
                case MonS7DataTypeAliases.Dword:
                    return MonDataType.DWord;

                case MonS7DataTypeAliases.Di:
                case MonS7DataTypeAliases.Dint:
                    return MonDataType.DInt;

                case MonS7DataTypeAliases.Real:
                    return MonDataType.Float;

                case MonS7DataTypeAliases.Char:
                    return MonDataType.String;

                // This is the only alias for DateTime, and the reverse mapping yields it as "DT".
                case MonS7DataTypeAliases.Dt:
                    return MonDataType.DateTime;

                default:
                    throw new System.NotSupportedException();
            }
        }

        public static string ThrowOrGetDataTypeAlias(MonDataType type)
        {
            var monType = type switch
            {
                // Specific to string type which is not fit to other known type.
                MonAsciiStringDataType _ => MonS7DataTypeAliases.Char,
                MonScalarBooleanDataType _ => MonS7DataTypeAliases.X,

                MonByteDataType _ => MonS7DataTypeAliases.Byte,
                MonDwordDataType _ => MonS7DataTypeAliases.Dword,

                MonFloatDataType _ => MonS7DataTypeAliases.Real,

                MonDintDataType _ => MonS7DataTypeAliases.Dint,
                MonIntDataType _ => MonS7DataTypeAliases.Int,

                MonWordDataType _ => MonS7DataTypeAliases.Word,

                MonDateTimeDataType _ => MonS7DataTypeAliases.Dt,

                _ => throw new NotSupportedException(),
            };

            // Upper-casing with the invariant culture keeps the result the same under every
            // culture, for example Dword becomes "DWORD".
            return monType.ToString().ToUpper(CultureInfo.InvariantCulture);
        }

        public static MonDataType GetArrayDataType(MonDataType type)
        {
            // Null, a type that is already an array, or a variable-size type is returned as it is,
            // so calling this twice gives the same result.
            if (type == null || type.IsArray || type.HasVariableSize)
            {
                return type;
            }

            // Any other fixed-size scalar outside this list throws ArgumentException rather than
            // NotSupportedException.
            return type switch
            {
                MonBooleanDataType _ => MonDataType.BooleanArray,
                MonByteDataType _ => MonDataType.ByteArray,
                MonDoubleDataType _ => MonDataType.DoubleArray,
                MonDwordDataType _ => MonDataType.DWordArray,
                MonFloatDataType _ => MonDataType.FloatArray,
                MonDintDataType _ => MonDataType.DIntArray,
                MonIntDataType _ => MonDataType.IntArray,
                MonWordDataType _ => MonDataType.WordArray,
                MonLongDataType _ => MonDataType.LongArray,
                MonQwordDataType _ => MonDataType.QWordArray,
                MonDateTimeDataType _ => MonDataType.DateTimeArray,
                _ => throw new ArgumentException()
            };
        }
    }
}
