using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Interaction
{
    /// <summary>
    /// A status of each item of data update map
    /// </summary>
    public enum MonUpdateDataResult
    {
        /// <summary>
        /// The object has been successfully proceeded
        /// </summary>
        Ok,
        /// <summary>
        /// The object either not found or fail validation
        /// </summary>
        Bad,
        /// <summary>
        /// The protocol error
        /// </summary>
        Fail
    }
}
