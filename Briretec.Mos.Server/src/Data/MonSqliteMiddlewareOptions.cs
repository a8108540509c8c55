/*
 * Holds nine integer sizing settings: eight per-category buffer sizes and a maximum dead buffer
 * count. Each property is mutable, and the two factories return either the constant defaults or a
 * legacy set. Equality, hashing and both operators all compare the same nine values, so two
 * instances with equal settings are interchangeable as keys or in comparisons.
 */
using System;

namespace Briretec.Mos.Server.Data
{
    public class MonSqliteMiddlewareOptions : IEquatable<MonSqliteMiddlewareOptions>
    {
        /// <summary>
        /// Each constant seeds the matching property initializer below, so a plain constructor call
        /// already carries these values.
        /// </summary>
        public const int DEFAULT_DEFAULTS_BUFFER_SIZE = 100;
        public const int DEFAULT_SECURITY_BUFFER_SIZE = 500;
        public const int DEFAULT_TAGS_BUFFER_SIZE = 2000;
        public const int DEFAULT_DEVICES_BUFFER_SIZE = 500;
        public const int DEFAULT_TIME_SERIES_BUFFER_SIZE = 2000;
        public const int DEFAULT_STORES_BUFFER_SIZE = 500;
        public const int DEFAULT_SCRIPTS_BUFFER_SIZE = 1000;
        public const int DEFAULT_OTHER_BUFFER_SIZE = 2000;
        public const int DEFAULT_MAX_DEAD_BUFFER_COUNT = 100;

        public static MonSqliteMiddlewareOptions CreateDefault()
        {
            return new MonSqliteMiddlewareOptions();
        }

        /// <summary>
        /// Differs from CreateDefault only in TagsBufferSize, TimeSeriesBufferSize and
        /// OtherBufferSize, which are 5000 instead of 2000; the other six match the current
        /// defaults.
        /// </summary>
        public static MonSqliteMiddlewareOptions CreateLegacyDefault()
        {
            return new MonSqliteMiddlewareOptions()
            {
                DefaultsBufferSize = 100,
                SecurityBufferSize = 500,
                TagsBufferSize = 5000,
                DevicesBufferSize = 500,
                TimeSeriesBufferSize = 5000,
                StoresBufferSize = 500,
                ScriptsBufferSize = DEFAULT_SCRIPTS_BUFFER_SIZE,
                OtherBufferSize = 5000,
                MaxDeadBufferCount = 100
            };
        }

        /// <summary>
        /// Value comparison across all nine properties; a null argument is never equal, and the
        /// reference check skips the field comparison when both sides are the same instance.
        /// </summary>
        public bool Equals(MonSqliteMiddlewareOptions other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return DefaultsBufferSize == other.DefaultsBufferSize
                && SecurityBufferSize == other.SecurityBufferSize
                && TagsBufferSize == other.TagsBufferSize
                && DevicesBufferSize == other.DevicesBufferSize
                && TimeSeriesBufferSize == other.TimeSeriesBufferSize
                && StoresBufferSize == other.StoresBufferSize
                && ScriptsBufferSize == other.ScriptsBufferSize
                && OtherBufferSize == other.OtherBufferSize
                && MaxDeadBufferCount == other.MaxDeadBufferCount;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime type must match, so an instance of a derived class never equals a
            // base instance here, even when all nine values agree.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((MonSqliteMiddlewareOptions)obj);
        }

        /// <summary>
        /// Hashes the same nine properties that Equals compares, keeping equal instances on equal
        /// hashes. Because every property is settable, changing one after the instance is stored in
        /// a hash-based collection changes its hash.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();

            hash.Add(DefaultsBufferSize);
            hash.Add(SecurityBufferSize);
            hash.Add(TagsBufferSize);
            hash.Add(DevicesBufferSize);
            hash.Add(TimeSeriesBufferSize);
            hash.Add(StoresBufferSize);
            hash.Add(ScriptsBufferSize);
            hash.Add(OtherBufferSize);
            hash.Add(MaxDeadBufferCount);

            return hash.ToHashCode();
        }

        /// <summary>
        /// With a null side, the static object.Equals is true only when both are null; for example
        /// null == null is true and options == null is false.
        /// </summary>
        public static bool operator ==(MonSqliteMiddlewareOptions a, MonSqliteMiddlewareOptions b)
        {
            if (a is null || b is null)
            {
                return Equals(a, b);
            }

            return a.Equals(b);
        }

        /// <summary>
        /// Kept as the exact negation of the == operator, including its null handling.
        /// </summary>
        public static bool operator !=(MonSqliteMiddlewareOptions a, MonSqliteMiddlewareOptions b)
        {
            if (a is null || b is null)
            {
                return !Equals(a, b);
            }

            return !a.Equals(b);
        }

        /// <summary>
        /// Every property starts at its DEFAULT_ constant until a factory or caller overrides it.
        /// </summary>
        public int DefaultsBufferSize { get; set; } = DEFAULT_DEFAULTS_BUFFER_SIZE;
        public int SecurityBufferSize { get; set; } = DEFAULT_SECURITY_BUFFER_SIZE;
        public int TagsBufferSize { get; set; } = DEFAULT_TAGS_BUFFER_SIZE;
        public int DevicesBufferSize { get; set; } = DEFAULT_DEVICES_BUFFER_SIZE;
        public int TimeSeriesBufferSize { get; set; } = DEFAULT_TIME_SERIES_BUFFER_SIZE;
        public int StoresBufferSize { get; set; } = DEFAULT_STORES_BUFFER_SIZE;
        public int ScriptsBufferSize { get; set; } = DEFAULT_SCRIPTS_BUFFER_SIZE;
        public int OtherBufferSize { get; set; } = DEFAULT_OTHER_BUFFER_SIZE;
        public int MaxDeadBufferCount { get; set; } = DEFAULT_MAX_DEAD_BUFFER_COUNT;
    }
}
