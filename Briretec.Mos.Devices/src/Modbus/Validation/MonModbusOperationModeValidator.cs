/*
 * Rejects switching a primary Modbus device to Slave mode when it is a TCP device using UDP
 * transport; every other combination of owner and mode passes.
 */
using System;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Validation;
using Prop = Briretec.Mos.Core.Properties;
using Dev = Briretec.Mos.Devices.Properties;

namespace Briretec.Mos.Devices.Modbus.Validation
{
  public class MonModbusOperationModeValidator : MonPropertyValidator <IMonCommonPrimaryModbusDevice, MonModbusOperationMode>
  {
    protected override void ValidateTypedValueCore(IMonCommonPrimaryModbusDevice owner, MonModbusOperationMode newValue) {
      // The as cast gives null for owners that are not TCP devices, and those are never rejected.
      var tcpClientDevice = owner as IMonModbusTcpDevice;
      // MonModbusTcpTransportValidator enforces the same rule when the transport changes instead
      // of the mode.
      if (tcpClientDevice!= null && tcpClientDevice.Transport == MonNetworkTransportType.Udp && newValue== MonModbusOperationMode.Slave) {
        throw new NotSupportedException(Dev.Resources.Error_MonModbusOperationModeValidator_The_operation_mode_is_not_supported_by_the_current_transport);
      }
    }
  }
}
