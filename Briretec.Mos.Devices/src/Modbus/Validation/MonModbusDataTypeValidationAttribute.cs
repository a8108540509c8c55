/*
 * Attribute that binds a property to MonModbusDataTypeValidator; the validator it creates inherits
 * the attribute's FieldName so errors name the right property.
 */
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Validation;

namespace Briretec.Mos.Devices.Modbus.Validation
{
  public class MonModbusDataTypeValidationAttribute : MonPropertyValidationAttribute
  {
    public MonModbusDataTypeValidationAttribute()
      : base (typeof (MonModbusDataTypeValidator))
    {
    }


    /// <summary>
    /// Copies FieldName into each new validator instance.
    /// </summary>
    public override MonPropertyValidatorBase CreateValidatorInstance() {
      return new MonModbusDataTypeValidator
        { FieldName = FieldName};
    }
    public int Limit { get; set; }


  }
}
