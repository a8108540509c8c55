/*
 * Supplies the per-register-kind Modbus figures that the base start-address validator checks
 * against.
 */
using System;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Validation;

namespace Briretec.Mos.Devices.Modbus.Validation
{

  /// <summary>
  /// Validates the value of <see cref="IMonCommonEobAddress.StartAddress"/>
  /// and <see cref="IMonCommonEobAddress.BitIndex"/> properties for Modbus protocol.
  /// </summary>
  public class MonModbusStartAddressValidator : MonStartAddressValidator
  {

    /// <summary>
    /// Unlike the element-count and data-type validators, which use 2 for every owner, the unit
    /// size here depends on kind: 2 for numeric registers, 1 for boolean registers; other owners
    /// throw.
    /// </summary>
    protected override uint GetBytesPerUnit(IMonCommonByteBlockDataAddress owner) {
      if (owner is IMonNumericRegister)
        return 2;
      else if (owner is IMonBooleanRegister)
        return 1;
      else
        throw new NotSupportedException();
    }

    /// <summary>
    /// The end address limit is 0xFFFF for every owner, whatever its kind.
    /// </summary>
    protected override uint GetMaxEndAddress(IMonCommonByteBlockDataAddress owner) => 0xFFFF;

    /// <summary>
    /// Same caps as the other Modbus validators: 0xF0 units for numeric registers, 0x7D0 for
    /// boolean ones.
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
