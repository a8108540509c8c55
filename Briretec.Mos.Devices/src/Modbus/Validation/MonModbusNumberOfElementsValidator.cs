/*
 * Supplies the Modbus figures that the base element-count validator checks against: a unit size, a
 * highest address and an area cap that depends on register kind.
 */
using System;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Validation;

namespace Briretec.Mos.Devices.Modbus.Validation
{

  /// <summary>
  /// Validates the value of <see cref="IMonCommonEobAddress.NumberOfElements"/> properties for Modbus protocol.
  /// </summary>
  public class MonModbusNumberOfElementsValidator : MonNumberOfElementsValidator
  {
    protected override uint GetBytesPerUnit() => 2;


    protected override uint GetMaxAddress() => 0xFFFF;


    /// <summary>
    /// Numeric registers may span at most 0xF0 (240) units and boolean registers 0x7D0 (2000); any
    /// other owner throws NotSupportedException.
    /// </summary>
    protected override uint GetMaxAreaSize(IMonCommonByteBlockDataAddress owner) {
      if (owner is IMonNumericRegister)
        return 0x000000F0;
      
      else if (owner is IMonBooleanRegister)
        return 0x000007D0;

      else
        throw new NotSupportedException(nameof(owner));
    }

  }
}
