/*
 * Represents a literal node in an expression tree that holds a string, long, int or bool tagged
 * with its matching type. The constructor checks that each value has the exact CLR type for its
 * tag, so later code can rely on that pairing. Equality, hashing and ordering consider the type
 * first and the value second. AsText passes the value to ValueToLiteral, which turns values into
 * text using the display options. ValueToLiteral also covers other numerics, DateTime and arrays,
 * calling itself for each array element.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonExpressionValue : MonExpressionNode
    {
        public MonExpressionValue(object value, MonExpressionValueType type)
        {
            // Each type accepts only its exact CLR type, so an int passed with Long throws
            // instead of widening.
            if (type == MonExpressionValueType.String)
            {
                if (!(value is string))
                    throw new ArgumentException("Value must be a string");
            }
            else if (type == MonExpressionValueType.Long)
            {
                if (!(value is long))
                    throw new ArgumentException("Value must be an int64 number");
            }
            else if (type == MonExpressionValueType.Int)
            {
                if (!(value is int))
                    throw new ArgumentException("Value must be an int32 number");
            }
            else if (type == MonExpressionValueType.Boolean)
            {
                if (!(value is bool))
                    throw new ArgumentException("Value must be a boolean");
            }
            else
                throw new ArgumentOutOfRangeException("type");

            Type = type;
            Value = value;
        }


        public object Value { get; }
        public MonExpressionValueType Type { get; }



        protected override void EqualsImpl(MonExpressionNode other, MonImmutableFalse edge)
        {
            // Type is compared first, so an Int 5 and a Long 5 are never equal.
            edge.Cast<MonExpressionValue>(this, other)
                .ShouldFalseWhen(o => (long)(int)o.Type)
                .ShouldFalseWhen(o => o.Value);
        }



        protected override void GetHashCodeImpl(IList<object> list)
        {
            list.Add(Type);
            list.Add(Value);
        }

        protected override void CompareToImpl(MonComparisionEdge edge, MonExpressionNode other)
        {
            edge.Load<MonExpressionValue>(this, other)
                .WithComparision(x => (int)x.Type)
                .WithComparision((first, second) =>
                {
                    var a = first.Value;
                    var b = second.Value;

                    // Within this comparison both values have the same Type and therefore the same
                    // CLR type, so casting b to IComparable matches a. IComparable is consulted
                    // only when DefaultComparision returns 0.
                    var ret = MonComparisionEdge.DefaultComparision(a, b);

                    if (ret == 0)
                        if (a is IComparable aa)
                            return aa.CompareTo((IComparable)b);

                    return ret;

                });

        }



        public override string AsText(IMonExpressionDisplayOptions options)
        {
            MonExpressionValueType type = Type;

            if (type == MonExpressionValueType.String ||
                type == MonExpressionValueType.Boolean ||
                type == MonExpressionValueType.Int ||
                type == MonExpressionValueType.Long)
                        {
                // The constructor allows only these four types, and each has a matching branch in
                // ValueToLiteralCore.
                return ValueToLiteral(Value, options);
            }



            throw new ArgumentOutOfRangeException();



        }

        /// <summary>
        /// Appends the literal form of value to sb, trying in order integer, other numeric, string,
        /// bool, DateTime and array. A value that matches none of these appends nothing.
        /// </summary>
        private static void ValueToLiteralCore(object value, StringBuilder sb, IMonExpressionDisplayOptions options)
        {
            // Integers are checked before other numerics so they never use FloatFormat. Only a
            // long gets the LongLiteral suffix: with suffix "L", 5L gives "5L" and int 5 gives
            // "5". For an int the suffix is null, so the format stays "{0}".
            if (MonMosUtils.IsInteger(value))
            {
                var type = value is long ? options.LongLiteral : null;
                var s = string.Format(CultureInfo.InvariantCulture, "{0}" + type, value);
                sb.Append(s);
                return;
            }

            if (MonMosUtils.IsNumeric(value))
            {
                // FloatFormat is used as a composite format string, with the value as {0},
                // formatted with the invariant culture.
                var s = string.Format(CultureInfo.InvariantCulture, options.FloatFormat, value);
                sb.Append(s);
                return;
            }


            if (value is string valueStr)
            {
                // Escaping runs only when both escape settings are present; otherwise the raw text
                // is quoted. For example, with TextQuote ' the value abc becomes 'abc'.
                var getValue = (options.CharactersForEscaping is null || options.EscapeSequences is null) ? valueStr :
                    MonStringUtils.EscapeText(valueStr, options.CharactersForEscaping, options.EscapeSequences);

                sb.Append(options.TextQuote);
                sb.Append(getValue);
                sb.Append(options.TextQuote);

                return;
            }

            if (value is bool valueBoolean)
            {
                sb.Append(valueBoolean ? options.TrueLiteral : options.FalseLiteral);
                return;
            }


            if (value is DateTime dt)
            {
                var s = string.Format(CultureInfo.InvariantCulture, options.DateTimeFormat, dt);
                sb.Append(s);
                return;
            }


            // Each element goes through the same rules, with ArrayDelimiter between elements. For
            // example, int[]{1,2} with [, ] and a comma gives [1,2]; nested arrays get nested
            // quotes.
            if (value is Array arr)
            {
                sb.Append(options.StartArrayQuote);

                for (int i = 0; i < arr.Length; i++)
                {
                    if (i > 0)
                        sb.Append(options.ArrayDelimiter);

                    ValueToLiteralCore(arr.GetValue(i), sb, options);
                }

                sb.Append(options.EndArrayQuote);
                return;
            }
        }

        /// <summary>
        /// A single StringBuilder is passed through the whole recursion, so array elements are
        /// written into one buffer.
        /// </summary>
        public static string ValueToLiteral(object value, IMonExpressionDisplayOptions options)
        {
            var sb = new StringBuilder();
            ValueToLiteralCore(value, sb, options);
            return sb.ToString();
        }


        public override string ToString()
        {
            return AsText(MonExpressionDisplayOptions.Default);
        }
    }
}
