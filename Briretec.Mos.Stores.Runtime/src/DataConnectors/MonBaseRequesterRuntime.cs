using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    /// <summary>
    /// Runtime base of a requester (a data set or a request under a connector channel): it polls
    /// its addresses through the channel's driver, keeps the query text of its template and reads
    /// history through the same template.
    /// </summary>
    public abstract class MonBaseRequesterRuntime<TObject, TPrototype, TAddress>
        : MonRuntimeDeviceBase<TObject, TPrototype, IMonConnectorAddressPrototype, IMonRequesterObtainer<IMonConnectorAddressPrototype>, MonDbConnectorDriverBase>,
        IMonRuntimeSubDevice
        where TObject : IMonAbstractRequester
        where TPrototype : IMonAbstractRequesterPrototype
        where TAddress : IMonConnectorAddressPrototype
    {
        protected MonBaseRequesterRuntime(TObject creator) : base(creator)
        {
        }

        /// <summary>
        /// Whether the channel is reading for this requester now.
        /// </summary>
        public MonReadyBusyState State { get; set; }

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            base.RegisterServices(services);
            services.Register(new MonRequesterObtainService<TPrototype>(this));
            services.Register(CreateDiagnosticService(this));
            services.Register(new MonRequesterTimeZoneService<TPrototype>(this));
            services.Register(new MonParameterConverterService<TPrototype>(this));
            services.Register(new MonRequesterHistoryService<TPrototype>(this));
        }

        /// <summary>
        /// The diagnostic service of the requester; REST and Influx 2.x requests report HTTP
        /// diagnostics instead.
        /// </summary>
        protected virtual IMonDiagnosticService CreateDiagnosticService(IMonRuntimeDevice<TPrototype> owner)
        {
            return new MonRequesterDiagnosticService<TPrototype, MonDiagnosticInfo>(owner);
        }

        /// <summary>
        /// Variables and columns are written by their own write services.
        /// </summary>
        public override System.Type GetBaseAddress(IMonDataAddressPrototype address)
        {
            return address is IMonVariableAddressPrototype ? typeof(IMonVariableAddressPrototype) : typeof(IMonColumnarAddressPrototype);
        }

        /// <summary>
        /// Errors reach the channel, whose interceptor decides.
        /// </summary>
        public override void PollReadWriteErrorInterceptor(System.Exception x)
        {
        }

        /// <summary>
        /// The licensed feature of the requester's kind of connector.
        /// </summary>
        public override string FeatureBase
        {
            get { return ((IMonAbstractRequester) GetCreator()).ConnectorType.ToLicenseFeature(); }
        }

        public override MonHistorianCapabilities HistorianCapabilities
        {
            get { return MonConnectorCapabilities.Find(((IMonAbstractRequester) GetCreator()).ConnectorType).Historian; }
        }

        protected override IMonHistoryReaderBase GetHistoryReader()
        {
            return this.GetService<MonRequesterHistoryService<TPrototype>>().GetReader();
        }
    }
}
