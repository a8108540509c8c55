/*
 * Attribute that binds a property to MonModbusOperationModeValidator, passing its FieldName to
 * every validator instance it creates so errors name the property.
 */
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Modbus.Validation;

namespace Briretec.Mos.Devices.Modbus.Validation
{
  public class MonModbusOperationModeValidationAttribute : MonPropertyValidationAttribute
  {
    public MonModbusOperationModeValidationAttribute()
      : base (typeof (MonModbusOperationModeValidator))
    {
    }


    public override MonPropertyValidatorBase CreateValidatorInstance() {
      return new MonModbusOperationModeValidator
        { FieldName = FieldName};
    }
  }
}
