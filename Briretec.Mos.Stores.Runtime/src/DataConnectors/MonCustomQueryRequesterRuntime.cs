/*
 * Runtime base for requesters that run user-defined query templates. To the services of the base
 * requester runtime it adds a custom template query service plus variable and columnar write
 * services, each built around this instance.
 */
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public abstract class MonCustomQueryRequesterRuntime<TObject, TPrototype, TAddress>
        : MonBaseRequesterRuntime<TObject, TPrototype, TAddress>
        where TObject : IMonAbstractRequester
        where TPrototype : IMonAbstractRequesterPrototype
        where TAddress : IMonConnectorAddressPrototype
    {
        protected MonCustomQueryRequesterRuntime(TObject creator) : base(creator)
        {
        }

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            base.RegisterServices(services);
            // Because of this explicit cast, a concrete subclass must also implement
            // IMonRuntimeDevice<IMonCustomQueryTemplatePrototype>; otherwise registration throws
            // InvalidCastException.
            services.Register(new MonCustomTemplateQueryService((IMonRuntimeDevice<IMonCustomQueryTemplatePrototype>) this));
            services.Register(new MonVariableWriteService<TPrototype>(this));
            services.Register(new MonColumnarWriteService<TPrototype>(this));
        }
    }
}
