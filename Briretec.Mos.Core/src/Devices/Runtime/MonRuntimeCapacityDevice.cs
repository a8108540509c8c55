/*
 * Runtime device base that adds an ItemsPerRequest design property. The constructor builds the
 * property as a projection of the creator's ItemsPerRequest, UpdateSnapshotCore refreshes it from
 * each new prototype after the base update, and FillProperties publishes it in the property
 * collection.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using System;
using System.Linq;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public abstract class MonRuntimeCapacityDevice<TDTObject, TPrototype, TAddress, TObtainer, TDriver>
        : MonRuntimeDeviceBase<TDTObject, TPrototype, TAddress, TObtainer, TDriver>
        where TDTObject : IMonDeviceBase, IMonCommonCapacityDevice
        where TPrototype : IMonDevicePrototype, IMonCommonCapacityDevice
        where TAddress : IMonDataAddressPrototype
        where TObtainer : IMonAddressObtainer<TAddress>
        where TDriver : IMonDriverBundle<MonScanBufferItem>
    {
        #region Constructors

        protected MonRuntimeCapacityDevice(TDTObject creator)
            : base(creator)
        {
            // The cast to IMonCommonCapacityDevice, which TDTObject must implement, points the
            // lookup at that interface's property.
            var itemsPerRequestInfo
                = MonLambdaUtils
                    .GetPropertyInfo(
                        creator,
                        x => ((IMonCommonCapacityDevice)x).ItemsPerRequest);

            _itemsPerRequest
                = MonMosUtils
                    .CreateDesignPropertyProjection(this, itemsPerRequestInfo);

        }
        #endregion

        #region Protected methods

        protected override void UpdateSnapshotCore(
            TDTObject creator,
            TPrototype prevPrototype,
            TPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            // Takes the value from the current prototype, not the previous one, so the property
            // reflects the snapshot just applied.
            _itemsPerRequest.UpdateValue(curPrototype.ItemsPerRequest);
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);

            // Skipped when a property with that name already exists, so repeated fills add no
            // duplicate.
            if (!properties.Contains(_itemsPerRequest.Name))
                properties.Add(_itemsPerRequest);
        }
        #endregion

        #region Private consts, read only & static fields

        private readonly MonRuntimeSimpleDesignProperty _itemsPerRequest;

        #endregion
    }
}
