/*
 * Runtime view of a Modbus sub-device. It adds a Priority design property, refreshed from each new
 * prototype after the base update and published with the base properties. The "RequestTimeout"
 * entry is taken out of the published list, and a linked-device diagnostic service is registered.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Runtime;
using Briretec.Mos.Devices.Modbus.SubDevices;
using Briretec.Mos.Devices.Runtime.Modbus.Services;

namespace Briretec.Mos.Devices.Runtime.Modbus
{
    public sealed class MonRuntimeModbusSubDevice : 
        MonRuntimeModbusDevice<
            MonModbusSubDevicePrototype,
            IMonModbusDriverBundle>, 
        IMonRuntimeModbusSubDevice
    {
        #region Properties

        private readonly MonRuntimeSimpleDesignProperty _priority;

        /// <summary>
        /// Plain auto-property with no logic here; any code holding the object may set it.
        /// </summary>
        public MonReadyBusyState State { get; set; }
        
        #endregion

        #region Constructors

        public MonRuntimeModbusSubDevice(IMonModbusDevice creator):base(creator)
        {
            var priorityPi = creator.GetPropertyInfo<MonModbusSubDevice>(x=> x.Priority);
            // Priority metadata comes from the design-time MonModbusSubDevice type.
            _priority = MonMosUtils.CreateDesignPropertyProjection(this, priorityPi);
        }

        #endregion
        
        #region Methods

        protected override void UpdateSnapshotCore(IMonModbusDevice creator,
            MonModbusSubDevicePrototype prevPrototype, MonModbusSubDevicePrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
            
            _priority.UpdateValue(curPrototype.Priority);
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);
            
            properties.Add(_priority);
            
            // This runs after base.FillProperties, so any "RequestTimeout" entry the base added is
            // removed. Placed before that call, the entry would still be published.
            properties.Remove("RequestTimeout");
        }
        
        #endregion

        protected override void RegisterServices(MonServiceAccessObject<IMonDeviceServiceBase> services)
        {
            base.RegisterServices(services);
            
            services.Register(new MonModbusLinkedDeviceDiagnosticService(this));
        }
    }
}
