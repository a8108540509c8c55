/*
 * Rejects switching a Modbus TCP device to UDP transport while it is in Slave operation mode;
 * every other combination passes.
 */
using System;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Validation;
using Prop = Briretec.Mos.Core.Properties;
using Dev = Briretec.Mos.Devices.Properties;

namespace Briretec.Mos.Devices.Modbus.Validation
{
  public class MonModbusTcpTransportValidator : MonPropertyValidator <MonModbusTcpDevice, MonNetworkTransportType>
  {
    protected override void ValidateTypedValueCore(MonModbusTcpDevice owner, MonNetworkTransportType newValue) {
      // Mirrors MonModbusOperationModeValidator: together the two forbid Slave mode with UDP
      // transport, whichever property is changed last.
      if (owner.OperationMode == MonModbusOperationMode.Slave &&
        newValue == MonNetworkTransportType.Udp) {
        throw new NotSupportedException(
          Dev.Resources.Error_MonModbusTcpTransportValidator_The_transport_type_is_not_supported_by_the_current_operation_mode);
      }
    }
  }
}
