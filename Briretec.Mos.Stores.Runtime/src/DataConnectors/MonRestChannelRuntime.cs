/*
 * Runtime object for a REST connector channel. It keeps the base service set, adds a headers
 * service bound to this runtime, and leaves the poll read/write error interceptor empty.
 */
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;
using System;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public class MonRestChannelRuntime : MonConnectorChannelRuntime<MonRestChannel, MonRestChannelPrototype>,
        IMonRestChannelRuntime
    {
        public MonRestChannelRuntime(MonRestChannel creator) : base(creator)
        {
        }

        public override void PollReadWriteErrorInterceptor(Exception x)
        {
            // do nothing
        }

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            // The base registration runs first so the services common to connector channels stay
            // in place; the headers service is added on top of them.
            base.RegisterServices(services);
            services.Register(new MonRestChannelHeadersService(this));
        }
    }
}
