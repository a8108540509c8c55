// Stand-in for Standard.Licensing (not served here): a chain of license checks.
using System.Collections.Generic;

namespace Standard.Licensing.Validation
{
    public interface IValidationChain
    {
        /// <summary>
        /// Runs the checks in the order they were added and returns the failures; a valid license
        /// gives none.
        /// </summary>
        IEnumerable<IValidationFailure> AssertValidLicense();
    }
}
