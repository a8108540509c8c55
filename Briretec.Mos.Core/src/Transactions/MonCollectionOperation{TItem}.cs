/*
 * Base for transaction operations that change an owner's child collection: it keeps the owner,
 * which raises change events, and reaches the collection through that owner.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Transactions
{
    internal abstract class MonCollectionOperation<TItem> : MonOperationBase where TItem : IMonTrackingHelper, IMonTrackingObject
    {
        #region INITIALIZATION

        protected MonCollectionOperation([NotNull] IMonTrackingHelper collectionOwner)
        {
            Owner = collectionOwner ?? throw new ArgumentNullException(nameof(collectionOwner));
        }

        #endregion

        #region PROTECTED PROPERTIES

        protected IMonTrackingHelper Owner { get; }

        /// <summary>
        /// Both casts throw InvalidCastException if the owner or its collection lacks the internal
        /// interface, and the collection is looked up again on every access.
        /// </summary>
        protected IMonTrackingCollectionInternal Collection => (IMonTrackingCollectionInternal)((IMonHierarchicalNodeInternal<TItem>)Owner).Collection;

        #endregion
    }
}
