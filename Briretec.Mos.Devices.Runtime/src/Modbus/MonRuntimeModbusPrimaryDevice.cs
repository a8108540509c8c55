/*
 * Adds the operation-mode setting to Modbus primary devices on top of the inherited Modbus
 * settings. It follows the same pattern: the constructor builds the projection, UpdateSnapshotCore
 * refreshes it, and FillProperties publishes it.
 */
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;


namespace Briretec.Mos.Devices.Runtime.Modbus
{
    public abstract class MonRuntimeModbusPrimaryDevice<TPrototype, TDriver> : MonRuntimeModbusDevice<TPrototype, TDriver>
        where TPrototype : IMonPrimaryModbusDevicePrototype
        where TDriver : IMonModbusDriverBundle
    {
        private readonly MonRuntimeSimpleDesignProperty _operationMode;

        protected MonRuntimeModbusPrimaryDevice(IMonModbusDevice creator) : base(creator)
        {
            // creator is cast to IMonCommonPrimaryModbusDevice, so a creator that does not
            // implement it throws InvalidCastException during construction.
            var p = MonLambdaUtils.GetPropertyInfo((IMonCommonPrimaryModbusDevice)creator, x => x.OperationMode);
            _operationMode = this.CreateDesignPropertyProjection(p);
        }

        protected override void UpdateSnapshotCore(IMonModbusDevice creator, TPrototype prevPrototype, TPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
            _operationMode.UpdateValue(curPrototype.OperationMode);
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);
            properties.Add(_operationMode);
        }
    }
}
