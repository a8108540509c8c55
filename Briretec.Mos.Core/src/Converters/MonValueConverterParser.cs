/*
 * Turns a short text such as "NOT", "DIV 2.5" or "LIN (100;0;20;4)" into a converter prototype.
 * The input is trimmed and upper-cased, and its prefix picks the kind. NOT takes no arguments. DIV
 * reads one number and LIN reads four, all in invariant culture. Numeric and prefix failures come
 * out as one ArgumentException carrying a common message, with the first error kept as the inner
 * exception.
 */
using System;
using System.Globalization;

using Briretec.Mos.Core.Converters.BooleanInversion;
using Briretec.Mos.Core.Converters.Divider;
using Briretec.Mos.Core.Converters.Scaling;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Converters
{
    public static class MonValueConverterParser
    {
        public static IMonValueConverterPrototype Parse(string input, MonPrototypeSettings settings)
        {
            // Null, empty or whitespace-only input is rejected before any parsing.
            if (String.IsNullOrWhiteSpace(input))
            {
                throw new ArgumentException(nameof(input));
            }

            var txt = input.ToUpperInvariant().Trim();

            // Only the prefix counts, so anything after "NOT" is ignored, e.g. "NOT x" still gives
            // a logical-not prototype.
            if (txt.StartsWith("NOT", StringComparison.OrdinalIgnoreCase))
            {
                return new MonLogicalNotValueConverterPrototype(settings);
            }

            try
            {
                // Example: "div 2.5" becomes "DIV 2.5"; IndexOf finds 0, the substring from 3 is "
                // 2.5", trimmed and parsed to 2.5.
                if (txt.StartsWith("DIV", StringComparison.OrdinalIgnoreCase))
                {
                    var div = txt.IndexOf("DIV", StringComparison.OrdinalIgnoreCase);
                    // Invariant culture means a decimal point is required; "2,5" fails and is
                    // rewrapped below.
                    var divVal = Double.Parse(
                        txt.Substring(div + ("DIV".Length), txt.Length - "DIV".Length)
                           .Trim(), CultureInfo.InvariantCulture);

                    return new MonDivideValueConverterPrototype(settings) { Divider = divVal };
                }

                if (txt.StartsWith("LIN", StringComparison.OrdinalIgnoreCase))
                {
                    // The arguments must follow " (" with a space before the parenthesis and be
                    // separated by semicolons. Example: "LIN (100;0;20;4)" yields "100;0;20;4".
                    var args = MonStringUtils.GetStringInBetween(
                            " (",
                            ")",
                            StringComparison.OrdinalIgnoreCase,
                            txt,
                            false,
                            false)
                        .Trim()
                        .Split(new[] { ";" }, StringSplitOptions.None);

                    // Order is raw high, raw low, scaled high, scaled low; fewer than four parts
                    // makes an index error, which the catch turns into an ArgumentException.
                    var rHigh = Double.Parse(args[0], CultureInfo.InvariantCulture);
                    var rLow = Double.Parse(args[1], CultureInfo.InvariantCulture);
                    var sHigh = Double.Parse(args[2], CultureInfo.InvariantCulture);
                    var sLow = Double.Parse(args[3], CultureInfo.InvariantCulture);

                    return new MonLinearScaleValueConverterPrototype(settings)
                        {
                            RawHight = rHigh, RawLow = rLow, ScaledHight = sHigh, ScaledLow = sLow
                        };
                }

                // Reached for any prefix other than NOT, DIV or LIN; this exception is also caught
                // and rewrapped below.
                throw new ArgumentException(
                    Resources.Error_MonTagConverterParser_Parse_Unable_to_parse_converter_from_input_string);
            }
            catch (Exception e)
            {
                throw new ArgumentException(
                    Resources.Error_MonTagConverterParser_Parse_Unable_to_parse_converter_from_input_string,
                    e);
            }
        }
    }
}
