/*
 * Builds a connector address key for XPath or JSON-path addresses, converting the path kind into
 * the key's Type. It carries the main path plus value, status and timestamp paths. All four paths
 * join hashing, equality and ordering, each after the base key's contribution.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonPathAddressKey : MonConnectorAddressKey
    {
        public MonPathAddressKey(
            MonPathAddressType pathType,
            string path,
            string valuePath,
            string statusPath,
            string timestampPath
        )
        {
            // Only XPath and JPath are accepted; any other path kind throws
            // ArgumentOutOfRangeException.
            Type = pathType switch
            {
                MonPathAddressType.XPath => MonConnectorAddressType.XPath,
                MonPathAddressType.JPath => MonConnectorAddressType.JPath,
                _ => throw new ArgumentOutOfRangeException(nameof(pathType), pathType, null)
            };

            // None of the paths is checked, so any of them may be null.
            Path = path;
            ValuePath = valuePath;
            StatusPath = statusPath;
            TimestampPath = timestampPath;
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            // Base values go into the list first, then the four paths in a fixed order.
            base.GetHashCodeCore(objects);

            objects.Add(Path);
            objects.Add(ValuePath);
            objects.Add(StatusPath);
            objects.Add(TimestampPath);
        }

        protected override void EqualsCore(MonConnectorAddressKey other, MonImmutableFalse trigger)
        {
            base.EqualsCore(other, trigger);

            // The cast assumes other is a MonPathAddressKey; any other type throws
            // InvalidCastException.
            var v = (MonPathAddressKey) other;

            // Comparisons are ordinal and case-sensitive, so "/A" and "/a" differ, while two null
            // paths count as equal.
            trigger.TurnOffIf(() => !string.Equals(Path, v.Path, StringComparison.Ordinal));
            trigger.TurnOffIf(() => !string.Equals(ValuePath, v.ValuePath, StringComparison.Ordinal));
            trigger.TurnOffIf(() => !string.Equals(StatusPath, v.StatusPath, StringComparison.Ordinal));
            trigger.TurnOffIf(() => !string.Equals(TimestampPath, v.TimestampPath, StringComparison.Ordinal));
        }

        protected override void CompareFirstCore(MonComparisionEdge edge, MonConnectorAddressKey other)
        {
            base.CompareFirstCore(edge, other);

            // Ordinal comparers are chained in the order Path, ValuePath, StatusPath,
            // TimestampPath; StringComparer.Ordinal sorts null before any string.
            edge.Load<MonPathAddressKey>(this, other)
                .WithComparision((f, s) => StringComparer.Ordinal.Compare(f.Path, s.Path))
                .WithComparision((f, s) => StringComparer.Ordinal.Compare(f.ValuePath, s.ValuePath))
                .WithComparision((f, s) => StringComparer.Ordinal.Compare(f.StatusPath, s.StatusPath))
                .WithComparision((f, s) => StringComparer.Ordinal.Compare(f.TimestampPath, s.TimestampPath));
        }

        /// <summary>
        /// Set once in the constructor from the path kind, unlike the fixed Type of the other key
        /// classes.
        /// </summary>
        public override MonConnectorAddressType Type { get; }

        public string Path { get; }

        public string ValuePath { get; }

        public string StatusPath { get; }

        public string TimestampPath { get; }
    }
}
