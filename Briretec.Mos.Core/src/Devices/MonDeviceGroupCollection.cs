/*
 * Keeps a device manager's device groups in an ordered, hashed container keyed by text id. Groups
 * added explicitly are first checked against the primary devices held by the same owner; other
 * adds get only the base handling.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices
{
    public class MonDeviceGroupCollection : MonOrderedObjectContainer<MonTextId, IMonDeviceGroup, MonDeviceManager>
    {
        #region Construction

        internal MonDeviceGroupCollection(MonDeviceManager owner, [CanBeNull] IEnumerable<IMonDeviceGroup>? items)
            : base(owner, items, MonInternalCollectionKind.HashedCollection)
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The base interceptor runs first in every case. For explicit adds, Owner is cast to the
        /// primary-device node interface, which throws InvalidCastException if Owner does not
        /// implement it. That node's collection then goes to the helper along with
        /// MonDeviceGroup.ThrowIfDeviceWithSameIdExists.
        /// </summary>
        protected override void BeforeAddInterceptor(IMonDeviceGroup item, bool @explicit)
        {
            base.BeforeAddInterceptor(item, @explicit);
            if ( !@explicit ) return;

            var c = ((IMonHierarchicalNodeInternal<MonTextId, IMonPrimaryDevice>) Owner).Collection;
            MonMosUtils.BeforeAddInterceptorHelper(item, c, MonDeviceGroup.ThrowIfDeviceWithSameIdExists);
        }

        #endregion
    }
}
