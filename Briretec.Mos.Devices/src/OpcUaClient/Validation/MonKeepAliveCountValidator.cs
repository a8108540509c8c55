/*
 * Rejects a keep-alive count above a third of the owner's lifetime count, using integer division:
 * a lifetime of 10 allows at most 3, so 4 fails.
 */
using Briretec.Mos.Core.Validation;
using System;

namespace Briretec.Mos.Devices.OpcUaClient.Validation
{
    public class MonKeepAliveCountValidator : MonPropertyValidator<IMonCommonOpcUaClientDevice, int>
    {
        protected override void ValidateTypedValueCore(IMonCommonOpcUaClientDevice owner, int newValue)
        {
            if (newValue > owner.LifetimeCount / 3)
            {
                throw new ArgumentException(Properties.Resources.MonKeepAliveCountValidator_TheLifetimeCountMustBeAMinimumOfThreeTimesTheMaximumKeepAliveCount);
            }
        }
    }
}
