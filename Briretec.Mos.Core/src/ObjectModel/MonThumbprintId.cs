/*
 * Identifies an object by a thumbprint string that cannot change once set; equality and ordering
 * compare it case-sensitively.
 */
using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.ObjectModel
{
    public sealed class MonThumbprintId : MonIdBase
    {
        public MonThumbprintId([NotNull] string thumbprint)
        {
            if (thumbprint == null) throw new ArgumentNullException(nameof(thumbprint));
            this.Thumbprint = thumbprint;
        }

        protected override bool EqualsCore(MonIdBase other)
        {
            if (!(other is MonThumbprintId otherConv))
                return false;
            return string.Equals(this.Thumbprint, otherConv.Thumbprint, StringComparison.Ordinal);
        }

        /// <summary>
        /// Hashing the upper-cased text stays consistent with ordinal equality: equal strings hash
        /// alike, and "ab" and "AB" share a hash even though they are unequal.
        /// </summary>
        protected override int GetHashCodeCore() => this.Thumbprint.ToUpperInvariant().GetHashCode();
        public override bool CanBeChanged => false;
        /// <summary>
        /// Expects another MonThumbprintId; any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        protected override int CompareToCore(MonIdBase other) => string.Compare(this.Thumbprint, ((MonThumbprintId)other).Thumbprint, StringComparison.Ordinal);

        public string Thumbprint { get; private set; }

        public override string ToString() => this.Thumbprint;
    }
}
