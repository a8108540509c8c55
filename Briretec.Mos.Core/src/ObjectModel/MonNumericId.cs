/*
 * Identifier that wraps an unsigned 32-bit number, so equality, hashing, ordering and the text
 * form all come from that one number. Two ids are equal only when both are numeric ids with the
 * same value.
 */
using System;
using System.Globalization;

namespace Briretec.Mos.Core.ObjectModel
{
    public sealed class MonNumericId : MonIdBase
    {
        public MonNumericId(uint number)
        {
            Number = number;
        }

        public uint Number { get; private set; }

        protected override bool EqualsCore(MonIdBase other)
        {
            // An id of any other kind yields null here and so is never equal to a numeric id.
            MonNumericId item = other as MonNumericId;
            if (item == null)
            {
                return false;
            }
            else
            {
                return Number == item.Number;
            }
        }

        protected override int GetHashCodeCore()
        {
            return Number.GetHashCode();
        }

        public override string ToString()
        {
            // The invariant culture keeps the text the same on every machine locale, so 1234 is
            // written as "1234".
            return Number.ToString(CultureInfo.InvariantCulture);
        }

        protected override int CompareToCore(MonIdBase other)
        {
            // The cast expects a numeric id and throws InvalidCastException for any other kind.
            MonNumericId item = (MonNumericId)other;
            return Number.CompareTo(item.Number);
        }

        public override bool CanBeChanged => true;
    }
}
