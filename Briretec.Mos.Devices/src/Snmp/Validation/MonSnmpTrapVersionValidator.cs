using System;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Snmp.Addresses;

namespace Briretec.Mos.Devices.Snmp.Validation
{
    /// <summary>
    /// A trap address takes only the trap versions MonSnmpTrapVersion names.
    /// </summary>
    public class MonSnmpTrapVersionValidator : MonPropertyValidator<IMonCommonSnmpTrapDataAddress, MonSnmpTrapVersion>
    {
        protected override void ValidateTypedValueCore(IMonCommonSnmpTrapDataAddress owner, MonSnmpTrapVersion newValue)
        {
            if (!Enum.IsDefined(typeof(MonSnmpTrapVersion), newValue))
                throw new ArgumentOutOfRangeException(FieldName ?? nameof(IMonCommonSnmpTrapDataAddress.Version), newValue, null);
        }
    }
}
