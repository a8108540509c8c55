/*
 * Attribute that binds a property to MonModbusTcpTransportValidator and copies its FieldName into
 * each validator it creates, so errors name the property.
 */
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Modbus.Validation;

namespace Briretec.Mos.Devices.Modbus.Validation
{
  public class MonModbusTcpTransportValidationAttribute : MonPropertyValidationAttribute
  {
    public MonModbusTcpTransportValidationAttribute()
      : base (typeof (MonModbusTcpTransportValidator))
    {
    }


    public override MonPropertyValidatorBase CreateValidatorInstance() {
      return new MonModbusTcpTransportValidator
        { FieldName = FieldName};
    }
  }
}
