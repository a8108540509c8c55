/*
 * A data-free aggregation value meant to be shared through one static Instance. Add and Subtract
 * ignore their arguments and return that Instance, and IsExceed reports false for any pair. Any
 * two non-null instances compare equal, and every instance hashes to 0.
 */
using System;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    public class MonNoneAggregation : IEquatable<MonNoneAggregation>
    {
        public static MonNoneAggregation Instance = new MonNoneAggregation();

        /// <summary>
        /// Private, so code outside this class can only obtain an instance through Instance.
        /// </summary>
        private MonNoneAggregation()
        {
        }

        public static MonNoneAggregation Add(MonNoneAggregation a, MonNoneAggregation b)
        {
            return Instance;
        }

        public static MonNoneAggregation Subtract(MonNoneAggregation a, MonNoneAggregation b)
        {
            return Instance;
        }

        /// <summary>
        /// Returns false for any arguments, including null.
        /// </summary>
        public static bool IsExceed(MonNoneAggregation a, MonNoneAggregation b)
        {
            return false;
        }

        public bool Equals(MonNoneAggregation other)
        {
            return true;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            return obj.GetType() == GetType() && Equals((MonNoneAggregation)obj);
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public static bool operator ==(MonNoneAggregation left, MonNoneAggregation right)
        {
            // The static object.Equals handles nulls before calling the override. Two nulls
            // compare equal, a single null compares unequal, and any two non-null instances
            // compare equal.
            return Equals(left, right);
        }

        public static bool operator !=(MonNoneAggregation left, MonNoneAggregation right)
        {
            return !Equals(left, right);
        }
    }
}
