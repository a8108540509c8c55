/*
 * Carries one notice of a collection change: the mode, the items it touches, their optional
 * positions and two flags set by the raiser. Each value is fixed at construction and read through
 * get-only properties.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.ObjectModel
{
    public class MonCollectionChangedArgs<T> : IMonCollectionChangedArgs<T>
    {
        public MonCollectionChangedArgs(MonCollectionChangedMode mode, [NotNull] IEnumerable<T> affectedItems, [CanBeNull] IEnumerable<int> indices, bool isSpan, bool skipNotification)
        {
            this.Mode = mode;
            // Only the item sequence is checked; a null indices argument is stored as null.
            this.AffectedItems = affectedItems ?? throw new ArgumentNullException(nameof(affectedItems));
            this.Indices = indices;
            this.IsSpan = isSpan;
            this.SkipNotification = skipNotification;
        }

        public MonCollectionChangedMode Mode { get; }

        [NotNull]
        public IEnumerable<T> AffectedItems { get; }

        [CanBeNull]
        public IEnumerable<int> Indices { get; }

        public bool IsSpan { get; }

        public bool SkipNotification { get; }
    }
}
