/*
 * Runtime base for a connector-channel device. After the base class registers its services, it
 * adds obtain, write, diagnostic and general channel services, each built around this instance.
 * Its licensed feature comes from the connector type of the channel object that created it.
 */
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public abstract class MonConnectorChannelRuntime<TObject, TPrototype>
        : MonRuntimeDeviceBase<TObject, TPrototype, IMonDataAddressPrototype, IMonConnectorChannelObtainer<IMonDataAddressPrototype>, MonDbConnectorDriverBase>,
        IMonRuntimePrimaryDevice
        where TObject : IMonAbstractConnectorChannel
        where TPrototype : IMonAbstractConnectorChannelPrototype
    {
        protected MonConnectorChannelRuntime(TObject creator) : base(creator)
        {
        }

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            // Base services are registered first, then the four channel services are added to the
            // same collection.
            base.RegisterServices(services);
            services.Register(new MonConnectorChannelObtainService<TPrototype, IMonDataAddressPrototype>(this));
            services.Register(new MonConnectorChannelWriteService<TPrototype, IMonDataAddressPrototype>(this));
            services.Register(new MonConnectorChannelDiagnosticService<TPrototype>(this));
            services.Register(new MonConnectorChannelService<TPrototype>(this));
        }

        /// <summary>
        /// The licensed feature of the channel's kind of connector.
        /// </summary>
        public override string FeatureBase
        {
            // This is computed on every read from the creator's ConnectorType, so it follows the
            // connector kind configured on the channel object.
            get { return ((IMonAbstractConnectorChannel) GetCreator()).ConnectorType.ToLicenseFeature(); }
        }
    }
}
