using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    /// <summary>
    /// Runtime base of a time-stamped data set: its queries come from the time-stamped template,
    /// and it writes values of variables and columns back.
    /// </summary>
    public abstract class MonTimeStampedRequesterRuntime<TObject, TPrototype, TAddress>
        : MonBaseRequesterRuntime<TObject, TPrototype, TAddress>
        where TObject : IMonTimeStampedSql
        where TPrototype : IMonTimeStampedSqlPrototype
        where TAddress : IMonConnectorAddressPrototype
    {
        protected MonTimeStampedRequesterRuntime(TObject creator) : base(creator)
        {
        }

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            base.RegisterServices(services);
            // The cast holds because TPrototype is a time-stamped SQL prototype.
            services.Register(new MonTimeStampedQueryService((IMonRuntimeDevice<IMonTimeStampedSqlPrototype>) this));
            services.Register(new MonVariableWriteService<TPrototype>(this));
            services.Register(new MonColumnarWriteService<TPrototype>(this));
        }
    }
}
