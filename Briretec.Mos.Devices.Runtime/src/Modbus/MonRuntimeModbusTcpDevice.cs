/*
 * Runtime view of a TCP Modbus primary device, carrying seven connection settings as runtime
 * properties. The constructor builds one projection per setting from the creator's property
 * metadata. Each snapshot update refreshes the base state first and then copies the current
 * prototype's values into those projections. FillProperties publishes them after the base
 * properties, and RegisterServices adds the TCP channel and diagnostic services.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Runtime;
using Briretec.Mos.Devices.Runtime.Modbus.Services;

namespace Briretec.Mos.Devices.Runtime.Modbus
{
    public sealed class MonRuntimeModbusTcpDevice :
        MonRuntimeModbusPrimaryDevice<
            MonModbusTcpDevicePrototype,
            MonModbusTcpDriverBundle>,
        IMonRuntimeModbusTcpDevice
    {
        #region Fields

        /// <summary>
        /// Projections are created once in the constructor; UpdateSnapshotCore only changes their
        /// values.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _hostProperty;
        private readonly MonRuntimeSimpleDesignProperty _portProperty;
        private readonly MonRuntimeSimpleDesignProperty _transport;
        private readonly MonRuntimeSimpleDesignProperty _connectionTimeout;
        private readonly MonRuntimeSimpleDesignProperty _retries;
        private readonly MonRuntimeSimpleDesignProperty  _transactionThreshold;
        private readonly MonRuntimeSimpleDesignProperty _closeTcpSocket;
        
        #endregion
        
        #region Constructors

        public MonRuntimeModbusTcpDevice(IMonModbusDevice creator) : base(creator)
        {
            // Metadata is read from the design-time MonModbusTcpDevice type, so each projection
            // shows that type's property description.
            var hostPi = creator.GetPropertyInfo<MonModbusTcpDevice>(x=> x.Host);
            _hostProperty = MonMosUtils.CreateDesignPropertyProjection(this, hostPi);
            
            var portPi = creator.GetPropertyInfo<MonModbusTcpDevice>(x=> x.Port);
            _portProperty = MonMosUtils.CreateDesignPropertyProjection(this, portPi);
            
            var transportPi = creator.GetPropertyInfo<MonModbusTcpDevice>(x=> x.Transport);
            _transport = MonMosUtils.CreateDesignPropertyProjection( this, transportPi);
            
            var connectionTimeoutPi = creator.GetPropertyInfo<MonModbusTcpDevice>(x=> x.ConnectionTimeout);
            _connectionTimeout = MonMosUtils.CreateDesignPropertyProjection(this, connectionTimeoutPi);
            
            var retriesPi = creator.GetPropertyInfo<MonModbusTcpDevice>(x=> x.Retries);
            _retries = MonMosUtils.CreateDesignPropertyProjection(this, retriesPi);
            
            var thresholdPi = creator.GetPropertyInfo<MonModbusTcpDevice>(x=> x.TransactionThreshold);
            _transactionThreshold = MonMosUtils.CreateDesignPropertyProjection(this, thresholdPi);
            
            var closeSocketPi = creator.GetPropertyInfo<MonModbusTcpDevice>(x=> x.CloseTcpSocket);
            _closeTcpSocket = MonMosUtils.CreateDesignPropertyProjection(this, closeSocketPi);
        }

        #endregion

        #region Methods

        protected override void UpdateSnapshotCore(IMonModbusDevice creator,
            MonModbusTcpDevicePrototype prevPrototype, MonModbusTcpDevicePrototype curPrototype)
        {
            // The base update comes first; afterwards all seven projections take their values from
            // the current prototype only.
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
            
            _hostProperty.UpdateValue(curPrototype.Host);
            _portProperty.UpdateValue(curPrototype.Port);
            _transport.UpdateValue(curPrototype.Transport);
            _connectionTimeout.UpdateValue(curPrototype.ConnectionTimeout);
            _retries.UpdateValue(curPrototype.Retries);
            _transactionThreshold.UpdateValue(curPrototype.TransactionThreshold);
            _closeTcpSocket.UpdateValue(curPrototype.CloseTcpSocket);
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            // The TCP settings are appended after the inherited properties, in the same order as
            // the fields.
            base.FillProperties(properties);
            
            properties.Add(_hostProperty);
            properties.Add(_portProperty);
            properties.Add(_transport);
            properties.Add(_connectionTimeout);
            properties.Add(_retries);
            properties.Add(_transactionThreshold);
            properties.Add(_closeTcpSocket);
        }
        

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            // The TCP channel and diagnostic services are registered after those provided by the
            // base class.
            base.RegisterServices(services);
            
            services.Register(new MonModbusTcpChannelService(this));
            services.Register(new MonModbusTcpDiagnosticService(this));
        }
        #endregion
    }
}
