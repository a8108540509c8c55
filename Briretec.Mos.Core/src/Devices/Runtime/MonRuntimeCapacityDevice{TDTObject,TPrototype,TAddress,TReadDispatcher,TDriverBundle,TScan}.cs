/*
 * Extends the runtime device base for devices whose creator and prototype expose ItemsPerRequest,
 * and publishes that setting as a design-time property projection. The constructor builds the
 * projection from the creator's ItemsPerRequest. Each snapshot update runs the base update and
 * then copies the current prototype's value into the projection. FillProperties appends the
 * projection after the base properties.
 */
using System.Linq.Expressions;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public abstract class MonRuntimeCapacityDevice<TDTObject, TPrototype, TAddress, TReadDispatcher, TDriverBundle, TScan> 
        : MonRuntimeDeviceBase<TDTObject, TPrototype, TAddress, TReadDispatcher, TDriverBundle, TScan>
        where TDTObject : IMonDeviceBase, IMonCommonCapacityDevice
        where TPrototype : IMonDevicePrototype, IMonCommonCapacityDevice
        where TAddress : IMonDataAddressPrototype
        where TReadDispatcher : IMonDeviceController<TDriverBundle, TPrototype, TAddress, IMonRuntimeBlockDevice, TScan>, IMonCapacityDispatcher
        where TDriverBundle : IMonDriverBundle<MonScanBufferItem>
        where TScan : MonScanInfo<TDriverBundle, TPrototype>
    {
        private readonly MonRuntimeDesigntimeProperty _itemsPerRequest;

        protected MonRuntimeCapacityDevice(TDTObject creator) : base(creator)
        {
            // The lambda names ItemsPerRequest through the interface and casts it to object, which
            // lets the expression fit an object-typed selector whatever the property's own type.
            var property = MonLambdaUtils.GetPropertyInfo(creator, x => (object)((IMonCommonCapacityDevice)x).ItemsPerRequest);
            _itemsPerRequest = MonMosUtils.CreateDesigntimePropertyProjection(this, property);
        }

        protected override void UpdateSnapshotCore(TDTObject creator, TPrototype prevPrototype, TPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
            // Runs after the base update, so the projection takes curPrototype's value;
            // prevPrototype plays no part here.
            _itemsPerRequest.SetValue(curPrototype.ItemsPerRequest);
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);
            properties.Add(_itemsPerRequest);
        }
    }
}
