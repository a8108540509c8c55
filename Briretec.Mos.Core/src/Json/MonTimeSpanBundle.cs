using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Json
{
    /// <summary>
    /// Wraps a TimeSpan so JSON carries it as one "val" string instead of a structured object.
    /// Equality, hash code and ordering all follow the wrapped TimeSpan only.
    /// </summary>
    public sealed class MonTimeSpanBundle : IComparable<MonTimeSpanBundle>, IEquatable<MonTimeSpanBundle>
    {
        public const string AS_STRING_SHORT_NAME = "val";

        public MonTimeSpanBundle(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        /// <summary>
        /// Newtonsoft uses this constructor when reading. The parameter name ties it to
        /// DisplayText, so renaming either one breaks reading. Text that is not a valid TimeSpan
        /// makes Parse throw.
        /// </summary>
        [JsonConstructor]
        private MonTimeSpanBundle(string displayText)
        {
            TimeSpan = System.TimeSpan.Parse(displayText);
        }

        [JsonIgnore]
        public TimeSpan TimeSpan { get; private set; }

        /// <summary>
        /// The "c" invariant format does not depend on culture. For example, 1 day 2 h 3 min 4.5 s
        /// is written as "1.02:03:04.5000000".
        /// </summary>
        [JsonProperty(AS_STRING_SHORT_NAME)]
        public string DisplayText => TimeSpan.ToString("c", CultureInfo.InvariantCulture);

        public override string ToString() { return DisplayText; }

        /// <summary>
        /// Checks the equality of two bundles
        /// </summary>
        /// <param name="other">bundle to compare with the current.</param>
        /// <returns>True if specified bundle is equal to the current, false otherwise.</returns>
        public bool Equals(MonTimeSpanBundle other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return TimeSpan.Equals(other.TimeSpan);
        }

        /// <summary>
        /// Checks the equality of this instance and the specified object
        /// </summary>
        /// <param name="obj">object to compare with the current.</param>
        /// <returns>True if object is equal to the current, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is MonTimeSpanBundle other && Equals(other);
        }

        public override int GetHashCode()
        {
            return TimeSpan.GetHashCode();
        }

        public static bool operator ==(MonTimeSpanBundle a, MonTimeSpanBundle b)
        {
            // When either side is null, the static Equals returns true only if both are null.
            if (a is null || b is null)
                return Equals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(MonTimeSpanBundle a, MonTimeSpanBundle b)
        {
            if (a is null || b is null)
                return !Equals(a, b);

            return !a.Equals(b);
        }

        /// <summary>
        /// Compares current value with specified value.
        /// </summary>
        /// <param name="other">Instance of value to compare with current instance.</param>
        /// <returns>value that indicate the relative order of the comparand.</returns>
        public int CompareTo(MonTimeSpanBundle other)
        {
            if (ReferenceEquals(this, other))
                return 0;

            // A null bundle sorts before any instance.
            if (other is null)
                return 1;

            return TimeSpan.CompareTo(other.TimeSpan);
        }
    }
}
