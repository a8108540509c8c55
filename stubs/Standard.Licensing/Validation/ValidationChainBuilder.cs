// Stand-in for Standard.Licensing (not served here): collects the checks of one license and
// runs them.
using System;
using System.Collections.Generic;

namespace Standard.Licensing.Validation
{
    internal class ValidationChainBuilder : IStartValidationChain, IValidationChain
    {
        private readonly License _license;
        private readonly List<(Predicate<License> IsValid, IValidationFailure Failure)> _checks = new List<(Predicate<License>, IValidationFailure)>();

        public ValidationChainBuilder(License license)
        {
            _license = license ?? throw new ArgumentNullException(nameof(license));
        }

        public ValidationChainBuilder Add(Predicate<License> isValid, IValidationFailure failure)
        {
            _checks.Add((isValid, failure));
            return this;
        }

        public IEnumerable<IValidationFailure> AssertValidLicense()
        {
            foreach ((Predicate<License> isValid, IValidationFailure failure) in _checks)
            {
                if (!isValid(_license))
                {
                    yield return failure;
                }
            }
        }
    }
}
