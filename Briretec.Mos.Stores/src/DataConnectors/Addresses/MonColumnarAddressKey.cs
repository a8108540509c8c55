/*
 * Builds a connector address key for columnar addresses from a required column set, reporting the
 * Columnar type. The column set is added to hashing, equality and ordering, each after the base
 * key's own contribution.
 */
using System;
// ReSharper disable PossibleNullReferenceException
using System.Collections.Generic;
using Briretec.Common.Utils;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonColumnarAddressKey : MonConnectorAddressKey
    {
        public MonColumnarAddressKey(MonColumnSet columnSet)
        {
            ColumnSet = columnSet ?? throw new ArgumentNullException(nameof(columnSet));
        }

        public override MonConnectorAddressType Type => MonConnectorAddressType.Columnar;

        public MonColumnSet ColumnSet { get; }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            // The base contributes its values first, so ColumnSet is appended after them in the
            // hash list.
            base.GetHashCodeCore(objects);
            objects.Add(ColumnSet);
        }

        protected override void EqualsCore(MonConnectorAddressKey other, MonImmutableFalse trigger)
        {
            base.EqualsCore(other, trigger);
            // The cast inside the lambda assumes other is a MonColumnarAddressKey; any other type
            // throws InvalidCastException when the check runs.
            trigger.TurnOffIf(() => ColumnSet != ((MonColumnarAddressKey) other).ColumnSet);
        }

        protected override void CompareFirstCore(MonComparisionEdge edge, MonConnectorAddressKey other)
        {
            base.CompareFirstCore(edge, other);
            edge.Load<MonColumnarAddressKey>(this, other)
                .WithComparision(x => x.ColumnSet);
        }
    }
}
