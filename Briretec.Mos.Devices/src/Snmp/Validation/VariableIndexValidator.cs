using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Snmp.Addresses;

namespace Briretec.Mos.Devices.Snmp.Validation
{
    /// <summary>
    /// The variable index of a trap address counts the variable bindings of the trap from 0, so it
    /// may not be negative.
    /// </summary>
    public class VariableIndexValidator : MonPropertyValidator<IMonCommonSnmpTrapDataAddress, int>
    {
        protected override void ValidateTypedValueCore(IMonCommonSnmpTrapDataAddress owner, int newValue)
        {
            new MonIntGreaterThanValidator
            {
                FieldName = FieldName ?? nameof(IMonCommonSnmpTrapDataAddress.VariableIndex),
                Second = 0
            }.ValidateValue(owner, newValue);
        }
    }
}
