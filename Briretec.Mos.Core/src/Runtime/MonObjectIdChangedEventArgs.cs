/*
 * Event data for an object whose identifier changed, carrying the object together with its
 * previous and new identifier; the constructor rejects a null for any of the three with
 * ArgumentNullException.
 */
using System;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Runtime
{
    public class MonObjectIdChangedEventArgs : EventArgs
    {
        public MonObjectIdChangedEventArgs([NotNull] IMonRuntimeObject @object, [NotNull] ObjectModel.MonIdBase oldId,
            [NotNull] ObjectModel.MonIdBase newId)
        {
            if (@object == null)
            {
                throw new ArgumentNullException(nameof(@object));
            }

            Object = @object;
            OldId = oldId ?? throw new ArgumentNullException(nameof(oldId));
            NewId = newId ?? throw new ArgumentNullException(nameof(newId));
        }


        /// <summary>
        /// Never null once constructed, because it is get-only and set only after the null check;
        /// the same holds for OldId and NewId.
        /// </summary>
        public IMonRuntimeObject Object { get; }

        public ObjectModel.MonIdBase OldId { get; }

        public ObjectModel.MonIdBase NewId { get; }
    }
}
