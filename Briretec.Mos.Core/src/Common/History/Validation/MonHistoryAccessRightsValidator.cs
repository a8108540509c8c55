/*
 * Rejects history access rights that include Read when the owner reports no history read support,
 * while other flags pass unchecked.
 */
using System;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Common.History.Validation
{
    public sealed class MonHistoryAccessRightsValidator : MonPropertyValidator<IMonHistoryObject, MonHistoryAccessRights>
    {
        protected override void ValidateTypedValueCore(IMonHistoryObject owner, MonHistoryAccessRights newValue)
        {
            // HasFlag is true whenever the Read bit is set, so any combination containing Read is
            // rejected.
            if (!owner.SupportedHistoryRead && newValue.HasFlag(MonHistoryAccessRights.Read))
            {
                throw new ArgumentException(Resources.Error_MonHistoryAccessRightsValidator_specified_historical_access_rights_are_not_supported);
            }
        }
    }
}
