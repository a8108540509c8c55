/*
 * Runtime device for the subscription variant. It adds no settings of its own and hides the
 * inherited RequestTimeout property. It registers a linked-device diagnostic service in addition
 * to the base services, and it carries a settable ready/busy State.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Runtime;
using Briretec.Mos.Devices.Runtime.OpcUaClient.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Devices.Runtime.Properties;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient
{
    public sealed class MonRuntimeOpcUaClientSubDevice : MonRuntimeOpcUaClientDevice<MonOpcUaClientSubDevice, IMonOpcUaClientSubDevicePrototype>,
        IMonRuntimeOpcUaClientSubscriptionDevice
    {
        public MonRuntimeOpcUaClientSubDevice(MonOpcUaClientSubDevice creator)
            : base(creator)
        {
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);
            // RequestTimeout is placed in the collection by the base FillProperties, so it can
            // only be removed after that call.
            properties.Remove(RequestTimeout);
        }

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            base.RegisterServices(services);
            services.Register(new MonOpcUaLinkedDeviceDiagnosticService(this));
        }

        /// <summary>
        /// A plain auto-property; this class attaches no logic to reads or writes.
        /// </summary>
        public MonReadyBusyState State { get; set; }
    }
}
