/*
 * An owner-bound collection whose backing store is chosen by CreateCollection from the internal
 * kind. HashedCollection gives a hashed store that uses the supplied id comparer. SimpleCollection
 * gives a plain store. Any other kind throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel.Collections;

namespace Briretec.Mos.Core.ObjectModel
{
    public class MonOrderedObjectContainer<TID, TItem, TOwner> : MonObjectCollection2<TID, TItem, TOwner>
        where TID : MonIdBase
        where TItem : IMonUniqueObject<TID>, IMonSummaryTrackingObject, IMonIndexInfoProvider
        where TOwner : IMonSummaryTrackingObject
    {
        public MonOrderedObjectContainer(TOwner owner, IEnumerable<TItem> items, MonInternalCollectionKind internalKind) : base(owner, items, internalKind) {}
        public MonOrderedObjectContainer(TOwner owner, IEnumerable<TItem> items, IComparer<TID> comparer, MonInternalCollectionKind internalKind) : base(owner, items, comparer, internalKind) {}

        protected override IMonUniqueObjectCollection<TID, TItem> CreateCollection(MonInternalCollectionKind kind, IEnumerable<TItem> items, IComparer<TID> comparer) {
            switch (kind) {
                case MonInternalCollectionKind.HashedCollection:
                    return new MonHashedCollection<TID, TItem>(items, comparer);
                case MonInternalCollectionKind.SimpleCollection:
                    // The comparer is not passed on for this kind, so any comparer given to the
                    // constructor is dropped.
                    return new MonSimpleCollection<TID, TItem>(items);
                default:
                    throw new ArgumentOutOfRangeException("kind");
            }
        }
    }
}
