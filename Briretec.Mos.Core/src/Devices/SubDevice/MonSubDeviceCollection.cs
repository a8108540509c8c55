/*
 * Ordered, hashed container of a device's sub-devices, keyed by text id. Unlike the group
 * collection, it adds no checks of its own on add.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Devices.SubDevice
{
    /// <summary>
    /// Sub-devices must be reference types, and the owning device must support summary tracking.
    /// </summary>
    public class MonSubDeviceCollection<TParentDevice, TSubDevice> :
        MonOrderedObjectContainer<MonTextId, TSubDevice, TParentDevice>
        where TParentDevice : IMonSummaryTrackingObject
        where TSubDevice : class, IMonSubDevice
    {
        #region Construction

        internal MonSubDeviceCollection(TParentDevice owner, [CanBeNull] IEnumerable<TSubDevice>? items)
            : base(owner, items, MonInternalCollectionKind.HashedCollection)
        {
        }

        #endregion
    }
}
