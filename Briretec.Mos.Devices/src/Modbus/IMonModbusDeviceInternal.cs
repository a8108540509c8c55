/*
 * Internal Modbus device contract with one operation that takes a master or slave operation mode,
 * and an attribute linking its InDevice summary value to IMonCommonModbusDevice.
 */
#region

using Briretec.Mos.Core.Assembler;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.TypeConverters;
#endregion

namespace Briretec.Mos.Devices.Modbus
{
    [Contracts]
    [VisibleSummaryDependency((int)VisibleObjectSummaries.InDevice, typeof(IMonCommonModbusDevice))]
    public interface IMonModbusDeviceInternal : IMonModbusDevice, IMonCommonModbusDevice
    {
        void SetCorrectTagAccess(MonModbusOperationMode operationMode);
    }
}
