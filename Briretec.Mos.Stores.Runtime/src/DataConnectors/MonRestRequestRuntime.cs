/*
 * Runtime object for a REST request, built as a custom query requester whose addresses use the
 * generic connector address prototype. It extends the base services with a request parameter
 * service bound to this runtime. It also replaces the default diagnostic service with an HTTP
 * request diagnostic service.
 */
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public class MonRestRequestRuntime : MonCustomQueryRequesterRuntime<IMonRestRequester, IMonRestRequesterPrototype, IMonConnectorAddressPrototype>, IMonRestRequestRuntime
    {
        public MonRestRequestRuntime(IMonRestRequester creator) : base(creator)
        {
        }

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            base.RegisterServices(services);
            services.Register(new MonRestRequestParameterService(this));
        }

        /// <summary>
        /// Overrides the diagnostic service factory, so diagnostics for this requester come from
        /// the HTTP request variant, which receives the same owner.
        /// </summary>
        protected override IMonDiagnosticService CreateDiagnosticService(IMonRuntimeDevice<IMonRestRequesterPrototype> owner)
        {
            return new MonHttpRequestDiagnosticService<IMonRestRequesterPrototype>(owner);
        }
    }
}
