/*
 * Two write handling choices, Immediately as 0 and WaitUntilProcessed as 1.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.Common
{
    public enum MonWriteHandlingType : long
    {
        Immediately,

        WaitUntilProcessed
    }
}
