/*
 * Attribute that marks a property for lifetime count checking and hands out a
 * MonLifetimeCountValidator carrying the attribute's field name.
 */
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.OpcUaClient.Validation
{
    public class MonLifetimeCountValidationAttribute : MonPropertyValidationAttribute
    {
        public MonLifetimeCountValidationAttribute() : base(typeof(MonLifetimeCountValidator)) { }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonLifetimeCountValidator() { FieldName = FieldName };
        }
    }
}
