/*
 * Attribute that marks a property for keep-alive count checking and hands out a
 * MonKeepAliveCountValidator carrying the attribute's field name.
 */
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.OpcUaClient.Validation
{
    public class MonKeepAliveCountValidationAttribute : MonPropertyValidationAttribute
    {
        public MonKeepAliveCountValidationAttribute() : base(typeof(MonKeepAliveCountValidator)) { }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonKeepAliveCountValidator() { FieldName = FieldName };
        }
    }
}
