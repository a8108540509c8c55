/*
 * Total order over IDs for sorting: IDs are grouped first by runtime type, then ordered by their
 * payload within a type. Nulls sort before any ID, and an instance compares equal to itself.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Infrastructure.Errors;

namespace Briretec.Mos.Core.ObjectModel
{
    public sealed class MonObjectIdComparer : IComparer<MonIdBase>
    {   
        public static readonly MonObjectIdComparer ComparerInstance = new MonObjectIdComparer();

        public int Compare(MonIdBase x, MonIdBase y)
        {
            if (ReferenceEquals(x, y)) return 0;

            if (y is null) return 1;
            if (x is null) return -1;

            Type type1 = x.GetType();
            Type type2 = y.GetType();

            if (type1 != type2)
                return string.Compare(type1.Name, type2.Name, StringComparison.Ordinal);

            if (x is MonTextId textId)
            {
                var other = (MonTextId) y;
                return string.Compare(textId.Text, other.Text, StringComparison.Ordinal);
            }

            if (x is MonNumericId numId)
            {
                var other = (MonNumericId)y;
                return numId.Number.CompareTo(other.Number);
            }
            
            if (x is MonSingleId)
            {
                // Every MonSingleId equals every other.
                return 0;
            }

            if (x is MonStampId stampId)
            {
                MonStampId other = (MonStampId)y;
                // Stamps are ordered by their thumbprint text.
                return string.Compare(stampId.Stamp.Thumbprint, other.Stamp.Thumbprint, StringComparison.Ordinal);
            }

            if (x is MonThumbprintId certId)
            {
                MonThumbprintId other = (MonThumbprintId)y;
                return string.Compare(certId.Thumbprint, other.Thumbprint, StringComparison.Ordinal);
            }

            if (x is MonUidId uidId)
            {
                MonUidId other = (MonUidId)y;
                return uidId.Uid.CompareTo(other.Uid);
            }
            
            // Any other ID type throws rather than getting an arbitrary order.
            throw new SomethingWentWrongException("Unexpected id type");
        }
    }
}
