using System;
using System.Collections.Generic;
using MoreLinq;

namespace Briretec.Common.Utils
{
    public static class MathUtils
    {
        public const double RADIANS_TO_DEGREES = 57.29577951308232; // = 180 / PI
        public const double RAD_DEG = RADIANS_TO_DEGREES;       // = 57.29577951308232

        public const double DEGREES_TO_RADIANS = 0.017453292519943295; // = PI / 180
        public const double DEG_RAD = DEGREES_TO_RADIANS; // = 0.017453292519943295

        public const double RAD_180 = Math.PI;    // ~= 3.141592653589793f;
        public const double EPSILON = 1e-08;

        public static bool IsEpsilonEqual(double a, double b, double epsilon = EPSILON)
        {
            return Math.Abs(a - b) <= epsilon;
        }

        /// <summary>
        /// English: https://en.wikipedia.org/wiki/Feature_scaling
        /// Russian: https://ru.wikipedia.org/wiki/%D0%9C%D0%B0%D1%81%D1%88%D1%82%D0%B0%D0%B1%D0%B8%D1%80%D0%BE%D0%B2%D0%B0%D0%BD%D0%B8%D0%B5_%D0%B4%D0%B0%D0%BD%D0%BD%D1%8B%D1%85
        /// </summary>
        public static double LinearScaling(double destMin, double destMax, double srcMin, double srcMax, double srcValue)
        {
            // Worked example: mapping the source range 0..10 onto 0..100 gives a = 10 and b = 0,
            // so a value of 5 becomes 50. If srcMin equals srcMax, the division gives Infinity or
            // NaN.
            double a = (destMax - destMin) / (srcMax - srcMin);
            double b = (-srcMin * a) + destMin;
            // The value is not clamped, so source values outside srcMin..srcMax map outside
            // destMin..destMax.
            return a * srcValue + b;
        }

        public static int Orientation(Point a, Point b, Point c)
        {
            // d is the z-component of the cross product (b - a) × (c - a), which is twice the
            // signed area of the triangle.
            double d = (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);

            if (d > 0) return 1;  // for a counter clockwise oriented triangle
            if (d < 0) return -1; // for a clockwise oriented triangle
            return 0;             // for a collinear triangle
        }

        /// <summary>
        /// Example sets of coordinates for testing an array of 5 points.
        /// </summary>
        /// <example>
        /// point[][] pSet1 = {
        ///    new point(0, 0), new point(10, 0), new point(10, 10), new point(0, 10), new point(3, 5)
        ///    }; // true
        /// point[][] pSet2 = {
        ///    new point(0, 0), new point(10, 0), new point(10, 10), new point(0, 10), new point(8, 5)
        ///    }; // false
        /// point[][] pSet3 = {
        ///    new point(0, 0), new point(5, 0), new point(7, 5), new point(3, 10), new point(1, 5)
        ///    }; // true
        ///
        /// </example>
        public static bool IsPointInside(Point[] polygon, Point point)
        {
            // Zero or one vertex encloses no area, so the result is always false here.
            if (polygon.Length <= 1) return false;

            // An imaginary horizontal ray will run the entire length of our plane (positive X)
            // Starting at the Y value of the tested point. (therefore it's always on a level with the tested point)
            // This imaginary line will firstly stay above the polygon and then dive into the polygon and after a few points it will move back above.
            // Similarities can also be noticed. The number of intersections will be an even number when we emerge above
            // the polygon and an odd number when we dive into the polygon.
            int intersections = 0;

            // prev always points at the vertex before curr. It starts at the last vertex, so the closing
            // edge from the last point back to the first is tested too.
            int prev = polygon.Length - 1;
            // An edge crosses the ray only when its endpoints fall on opposite sides of point.y;
            // "upper" here means a smaller y.
            bool prevIsUpper = polygon[prev].y < point.y;

            for (int curr = 0; curr < polygon.Length; curr++)
            {
                // Step 1:
                // Is it considered an intersection when we touch a vertice on our imaginary ray?
                bool currIsUpper = polygon[curr].y < point.y;

                // Step 2:
                // The beginning of both sides of the polygon end (or start) on the same X level.
                var toPrev = new Point { x = polygon[prev].x - point.x, y = polygon[prev].y - point.y };
                var toCurr = new Point { x = polygon[curr].x - point.x, y = polygon[curr].y - point.y };

                // Step 3:
                // Now we see if the difference between the cross product can be negative or positive.
                // (there is the chance that we're so close to the vertex we hit 0)
                double det = toPrev.x * (toCurr.y - toPrev.y) - toPrev.y * (toCurr.x - toPrev.x);

                // Step 4:
                // If we find the beginning of the polygon below the ray and the end is above line or vice versa, count it as an intersection
                if (currIsUpper && !prevIsUpper && det > 0) intersections++;
                if (!currIsUpper && prevIsUpper && det < 0) intersections++;

                // Set prev value
                prev = curr;
                prevIsUpper = currIsUpper;
            }

            // An odd count means the point is inside (even-odd rule). Points lying exactly on an
            // edge give no guaranteed result.
            return intersections % 2 != 0;
        }
        
        public static long GetIntegerPart(double d)
        {
            // The value is truncated toward zero, so -2.7 becomes -2. NaN and values beyond the
            // long range give an undefined result from the cast.
            return (long)Math.Truncate(d);
        }

        public static bool IsOverlap(long aStart, long aEnd, long bStart, long bEnd, bool strict=false)
        {
            if (strict)
            {
                // In strict mode, intervals that only share an endpoint, such as 1..3 and 3..5, do
                // not count as overlapping; in the default mode they do.
                return aStart < bEnd && bStart < aEnd;
            }

            return aStart <= bEnd && bStart <= aEnd;
        }

        public static bool HasValue(this double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        public static long SetBit (long number, int bitIndex, bool state)
        {
            if (state)
            {
                // The shift uses a long 1, so bitIndex can be 0..63; C# masks the shift count to 6
                // bits, so an index of 64 acts like 0.
                return number |= (1L << bitIndex); // Set the bit if state true
            }
                
            return (number &= ~((1L)<<bitIndex));  // Clear the bit if state false
        }

        public static bool GetBit(long number, int bitIndex)
        {
            return (number & (1L<<bitIndex)) != 0;
        }

        /// <summary>
        /// Checks that the numbers rise by exactly 1 in sequence order, so 3,4,5 passes but 5,4,3
        /// and 3,5,4 fail. Empty input returns false with a null range.
        /// </summary>
        public static bool IsConsecutive<T>(this IEnumerable<T> items, Func<T, int> getNumber, out MonRange range)
        {
            bool isConsecutive = true;
            int? min = null, max = null;
            if(items is IList<T> list)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    if (i == 0) min = getNumber(list[i]); // Only set first item
                    // max is taken from the last item, which is the largest only because every
                    // step has to be +1.
                    if (i == list.Count - 1) max = getNumber(list[i]); // Update max value to the last item each time
                    if (i > 0)
                    {
                        var prev = getNumber(list[i - 1]);
                        if (getNumber(list[i]) - prev != 1)
                        {
                            isConsecutive = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                int? prev = null;
                // TagFirstLast marks the first and last item in one pass, so a sequence that can
                // only be read once is enumerated only once.
                foreach((int, bool first, bool last) tuple in items.TagFirstLast((item, first, last) => (getNumber(item), first, last)))
                {
                    if (tuple.first) min = tuple.Item1; // Only set first item
                    if (tuple.last) max = tuple.Item1; // Update max value to the last item each time
                    if (!tuple.first)
                    {
                        // prev is never null here, because the first item has already set it.
                        if (tuple.Item1 - prev != 1)
                        {
                            isConsecutive = false;
                            break;
                        }
                    }

                    prev = tuple.Item1;
                }
            }

            if (!min.HasValue || !isConsecutive)
            {
                range = null;
                return false;
            }

            // Worked example: with min 3 and max 5 the range starts at 3 and has count 3.
            range = MonRange.Range(min.Value, max.Value - min.Value + 1);
            return true;
        }
        
        /// <summary>
        /// Unlike IsConsecutive, order does not matter: 5,3,4 passes. Duplicates make the count
        /// larger than the span, so 3,3,4 fails.
        /// </summary>
        public static bool IsConsecutiveIndexes<T>(this IEnumerable<T> list, Func<T, int> getIndex, out MonRange range)
        {
            if (list == null) throw new ArgumentNullException(nameof(list));
            
            int minIndex = Int32.MaxValue;
            bool empty = true;
            // Starting maxIndex at -1 assumes indexes are not negative; if every index is below
            // -1, maxIndex stays -1.
            int maxIndex = -1;
            int iterationCount = 0;
            var seen = new HashSet<int>();

            foreach (var item in list)
            {
                int index = getIndex(item);
                if (!seen.Add(index))
                {
                    range = null;
                    return false;
                }
                minIndex = Math.Min(minIndex, index);
                maxIndex = Math.Max(maxIndex, index);
                ++iterationCount;
                empty = false;
            }

            if (empty)
            {
                range = null;
                return false;
            }

            if (maxIndex - minIndex + 1 == iterationCount)
            {
                range = new MonRange(minIndex, iterationCount);
                return true;
            }

            range = null;
            return false;
        }

        public static int GetNumberOfDigits(int? number)
        {
            if (!number.HasValue) return 0;

            // ReSharper disable ConvertIfStatementToSwitchStatement
            if (number >= 0)
            {
                if (number < 10) return 1;
                if (number < 100) return 2;
                if (number < 1_000) return 3;
                if (number < 10_000) return 4;
                if (number < 100_000) return 5;
                if (number < 1_000_000) return 6;
                if (number < 10_000_000) return 7;
                if (number < 100_000_000) return 8;
                if (number < 1_000_000_000) return 9;
                return 10;
            }
            else
            {
                // The minus sign counts as a digit, so -5 gives 2 and int.MinValue gives 11.
                if (number > -10) return 2;
                if (number > -100) return 3;
                if (number > -1_000) return 4;
                if (number > -10_000) return 5;
                if (number > -100_000) return 6;
                if (number > -1_000_000) return 7;
                if (number > -10_000_000) return 8;
                if (number > -100_000_000) return 9;
                if (number > -1_000_000_000) return 10;
                return 11;
            }
        }
        
        public static int FallbackWhenOverflow(this long value, int fallback)
        {
            try
            {
                // checked makes an out-of-range value throw instead of wrapping, so 3_000_000_000
                // returns the fallback rather than a negative number.
                return checked((int)value);
            }
            catch (OverflowException)
            {
                return fallback;
            }
        }

        public static T ConvertAndRound<T>(object input, Func<object, T> convertFromObject, Func<float, T> convertFromFloat, Func<double, T> convertFromDouble, Func<decimal, T> convertFromDecimal, MidpointRounding rounding)
        {
            // A value that already has the target type is returned as it is, without rounding or
            // conversion.
            if (input is T ti) return ti;
            // Floating and decimal inputs are rounded with the caller's midpoint mode before
            // converting, because Convert.ToXxx would otherwise always use banker's rounding.
            // Values out of range still throw OverflowException.
            if (input is float value0) return convertFromFloat((float)Math.Round(value0, rounding));
            if (input is double value1) return convertFromDouble(Math.Round(value1, rounding));
            if (input is decimal value2) return convertFromDecimal(Math.Round(value2, rounding));

            // Any other type, for example strings or other integer types, goes to
            // convertFromObject without rounding.
            return convertFromObject(input);
        }

        public static byte ConvertAndRoundByte(object input, MidpointRounding rounding)
        {
            return MathUtils.ConvertAndRound(input, Convert.ToByte, Convert.ToByte, Convert.ToByte, Convert.ToByte, rounding);
        }

        public static ushort ConvertAndRoundUShort(object input, MidpointRounding rounding)
        {
            return MathUtils.ConvertAndRound(input, Convert.ToUInt16, Convert.ToUInt16, Convert.ToUInt16, Convert.ToUInt16, rounding);
        }

        public static short ConvertAndRoundShort(object input, MidpointRounding rounding)
        {
            return MathUtils.ConvertAndRound(input, Convert.ToInt16, Convert.ToInt16, Convert.ToInt16, Convert.ToInt16, rounding);
        }

        public static uint ConvertAndRoundUInt(object input, MidpointRounding rounding)
        {
            return MathUtils.ConvertAndRound(input, Convert.ToUInt32, Convert.ToUInt32, Convert.ToUInt32, Convert.ToUInt32, rounding);
        }

        public static int ConvertAndRoundInt(object input, MidpointRounding rounding)
        {
            return MathUtils.ConvertAndRound(input, Convert.ToInt32, Convert.ToInt32, Convert.ToInt32, Convert.ToInt32, rounding);
        }

        public static ulong ConvertAndRoundULong(object input, MidpointRounding rounding)
        {
            return MathUtils.ConvertAndRound(input, Convert.ToUInt64, Convert.ToUInt64, Convert.ToUInt64, Convert.ToUInt64, rounding);
        }

        public static long ConvertAndRoundLong(object input, MidpointRounding rounding)
        {
            return MathUtils.ConvertAndRound(input, Convert.ToInt64, Convert.ToInt64, Convert.ToInt64, Convert.ToInt64, rounding);
        }

        /// <summary>
        /// Lock-free increment that stops at limit. The compare-exchange loop retries if another
        /// thread changed target in the meantime. If target is already above limit, it keeps
        /// increasing.
        /// </summary>
        public static void SafeIncrement(ref int target, int limit)
        {
            int oldValue, newValue;
            do
            {
                oldValue = target;
                // The value is compared for equality with limit, not with >=.
                if (oldValue == limit) return;
                newValue = oldValue + 1;
            }
            while (System.Threading.Interlocked.CompareExchange(ref target, newValue, oldValue) != oldValue);
        }

        public class Point
        {
            public double x;
            public double y;
        }
    }
}
