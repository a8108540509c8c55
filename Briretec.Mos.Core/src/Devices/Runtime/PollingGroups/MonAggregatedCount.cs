/*
 * An immutable value that wraps a single integer count. Equality, hashing and the == and !=
 * operators all compare only that count, so two values holding the same Count are interchangeable,
 * including as dictionary keys.
 */
using System;

namespace Briretec.Mos.Core.Devices.Runtime.PollingGroups
{
    public readonly struct MonAggregatedCount : IEquatable<MonAggregatedCount>
    {
        public MonAggregatedCount(int count)
        {
            Count = count;
        }

        public bool Equals(MonAggregatedCount other)
        {
            return Count == other.Count;
        }

        public override bool Equals(object obj)
        {
            return obj is MonAggregatedCount monAggregatedCount ? Equals(monAggregatedCount) : false;
        }

        public override int GetHashCode()
        {
            // The count serves directly as the hash, so a Count of 5 hashes to 5.
            return Count;
        }

        public static bool operator ==(MonAggregatedCount left, MonAggregatedCount right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(MonAggregatedCount left, MonAggregatedCount right)
        {
            return !left.Equals(right);
        }

        public int Count { get; }
    }
}
