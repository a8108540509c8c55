/*
 * Rejects a lifetime count below three times the owner's keep-alive count. With a keep-alive of 5,
 * 14 fails and 15 passes. It reports the same message as the keep-alive check.
 */
using System;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.OpcUaClient.Validation
{
    public class MonLifetimeCountValidator : MonPropertyValidator<IMonCommonOpcUaClientDevice, Int32>
    {
        public const int NUMBER_OF_TIMES = 3;

        protected override void ValidateTypedValueCore(IMonCommonOpcUaClientDevice owner, int newValue)
        {
            if (newValue < owner.KeepAliveCount * NUMBER_OF_TIMES)
            {
                throw new ArgumentException(Properties.Resources.MonKeepAliveCountValidator_TheLifetimeCountMustBeAMinimumOfThreeTimesTheMaximumKeepAliveCount);

            }
        }
    }
}
