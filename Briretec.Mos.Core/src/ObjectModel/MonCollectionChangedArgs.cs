/*
 * Untyped record of a collection change: its mode, the affected items as objects (which must not
 * be null) and optional indices.
 */
using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.ObjectModel
{
    public class MonCollectionChangedArgs
    {
        public MonCollectionChangedArgs(MonCollectionChangedMode mode, [NotNull] object[] affectedItems, [CanBeNull] int[] indices)
        {
            if (affectedItems == null)
            {
                throw new ArgumentNullException(nameof(affectedItems));
            }

            Mode = mode;
            AffectedItems = affectedItems;
            // May be null, and no length check against AffectedItems is made.
            Indices = indices;
        }

        public MonCollectionChangedMode Mode { get; private set; }
        [NotNull]
        public object[] AffectedItems { get; private set; }
        [CanBeNull]
        public int[] Indices { get; private set; }

    }
}
