using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

// ReSharper disable once CheckNamespace
namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    ///   Пользовательская коллекция устройств.
    /// </summary>
    public class MonDeviceCollection :
        MonOrderedObjectContainer<MonTextId, IMonPrimaryDevice, IMonDeviceGroup>
    {
        #region Construction

        /// <summary>
        ///   Конструктор пользовательской коллекции устройств.
        /// </summary>
        /// <param name="owner">
        ///   Владелец данной коллекции.
        /// </param>
        /// <param name="items">
        ///   Добавляемые к коллекции элементы.
        /// </param>
        internal MonDeviceCollection(IMonDeviceGroup owner, 
            [CanBeNull] IEnumerable<IMonPrimaryDevice> items)
            : base(owner, items, MonInternalCollectionKind.HashedCollection)
        {
        }
        #endregion

        #region Overridden methods

        /// <inheritdoc />
        protected override void BeforeAddInterceptor(IMonPrimaryDevice item, bool @explicit)
        {
            // The base check runs for every add, explicit or not, before the identifier check
            // below.
            base.BeforeAddInterceptor(item, @explicit);

            // Only explicit adds are checked against groups; implicit adds skip the group
            // identifier check.
            if (!@explicit) return;
            // When the owner is not a hierarchical node, no group identifier check runs and the
            // item is added with only the base checks.
            if (Owner is IMonHierarchicalNodeInternal<MonTextId, IMonDeviceGroup> unit)
            {
                // Rejects a device whose identifier is already used by a group in the owner's
                // collection, so devices and groups cannot share an identifier.
                MonMosUtils.BeforeAddInterceptorHelper(item, unit.Collection, 
                    MonDeviceManager.ThrowIfGroupWithSameIdExists);
            }
        }
        #endregion
    }
}
