/*
 * Attribute that binds a property to MonModbusStartAddressValidator and gives each validator it
 * creates the attribute's FieldName, so failures point at the decorated property.
 */
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Validation;

namespace Briretec.Mos.Devices.Modbus.Validation
{
  public class MonModbusStartAddressValidationAttribute : MonPropertyValidationAttribute
  {
    public MonModbusStartAddressValidationAttribute()
      : base (typeof (MonModbusStartAddressValidator))
    {
    }


    public override MonPropertyValidatorBase CreateValidatorInstance() {
      return new MonModbusStartAddressValidator
        { FieldName = FieldName};
    }
  }
}
