/*
 * Checks a proposed data type against the kind of Modbus register that owns it, then supplies the
 * Modbus limits the base data-type validator works with: two bytes per unit, a highest address of
 * 0xFFFF and an area cap chosen by register kind. Boolean registers accept only boolean data
 * types. Numeric registers accept anything except the boolean array type and date-time types. Any
 * other owner is refused.
 */
using System;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Validation;
using Prop = Briretec.Mos.Core.Properties;
using Dev = Briretec.Mos.Devices.Properties;

namespace Briretec.Mos.Devices.Modbus.Validation
{

  public class MonModbusDataTypeValidator : MonDataTypeValidator
  {
    protected override void SpecificValidation(IMonCommonByteBlockDataAddress owner, MonDataType newValue) {
      if (owner is IMonBooleanRegister) {
        if (!(newValue is MonBooleanDataType))
          throw new ArgumentException(string.Format(Dev.Resources.MonIsBooleanDataTypeValidator_CoilsRegistersDoesNotSupportedThisType, newValue.Name));
      } else if (owner is IMonNumericRegister) {
        if (newValue == MonDataType.BooleanArray || newValue is MonDateTimeDataType)
          throw new ArgumentException(Prop.Resources.Error_MonTag_SpecifiedDataTypeIsNotSupported);
      } else {
        // An owner that is neither a boolean nor a numeric register fails whatever the new value
        // is.
        throw new ArgumentOutOfRangeException(nameof(owner));
      }
    }


    protected override uint GetBytesPerUnit() => 2;

    protected override uint GetMaxAddress() => 0xFFFF;

    /// <summary>
    /// Numeric registers are checked first, so an owner implementing both interfaces gets the 0xF0
    /// cap.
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
