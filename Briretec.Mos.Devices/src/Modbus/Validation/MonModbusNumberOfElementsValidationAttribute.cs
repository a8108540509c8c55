/*
 * Attribute that binds a property to MonModbusNumberOfElementsValidator and hands the attribute's
 * FieldName to each validator it creates, so failures refer to the decorated property.
 */
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Validation;

namespace Briretec.Mos.Devices.Modbus.Validation
{
  public class MonModbusNumberOfElementsValidationAttribute : MonPropertyValidationAttribute
  {
    public MonModbusNumberOfElementsValidationAttribute()
      : base (typeof (MonModbusNumberOfElementsValidator))
    {
    }


    public override MonPropertyValidatorBase CreateValidatorInstance() {
      return new MonModbusNumberOfElementsValidator
        { FieldName = FieldName};
    }
  }
}
