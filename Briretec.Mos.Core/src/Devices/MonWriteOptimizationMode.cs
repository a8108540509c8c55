using Briretec.Common.Utils;

namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// Enumeration to hold device write optimization modes - match with the 'MonImmutableChoice'
    /// </summary>
    public enum MonWriteOptimizationMode : long
    {
        /// <summary>
        /// Execute write-operation one by one
        /// </summary>
        OneByOne,

        /// <summary>
        /// Execute write-operation by blocks, if possible
        /// </summary>
        BlockOptimization
    }
}
