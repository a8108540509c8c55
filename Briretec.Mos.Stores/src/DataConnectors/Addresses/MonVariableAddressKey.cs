/*
 * Builds a connector address key for variable addresses, identified by a required ident string and
 * reporting the Variable type. The ident is added to hashing, equality and ordering after the base
 * key's contribution, using ordinal string rules.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonVariableAddressKey : MonConnectorAddressKey
    {
        public MonVariableAddressKey(string ident)
        {
            // Null is rejected, but an empty string is accepted.
            Ident = ident ?? throw new ArgumentNullException(nameof(ident));
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            objects.Add(Ident);
        }

        protected override void EqualsCore(MonConnectorAddressKey other, MonImmutableFalse trigger)
        {
            base.EqualsCore(other, trigger);
            var v = (MonVariableAddressKey) other;

            // Ordinal comparison is case-sensitive, so "Temp" and "temp" are different keys.
            trigger.TurnOffIf(() => !string.Equals(Ident, v.Ident, StringComparison.Ordinal));
        }

        protected override void CompareFirstCore(MonComparisionEdge edge, MonConnectorAddressKey other)
        {
            base.CompareFirstCore(edge, other);
            // Orders keys by the ident's ordinal character codes, after the base comparison.
            edge.Load<MonVariableAddressKey>(this, other)
                .WithComparision((x, y) => StringComparer.Ordinal.Compare(x.Ident, y.Ident));
        }

        public override MonConnectorAddressType Type => MonConnectorAddressType.Variable;

        public string Ident { get; }
    }
}
