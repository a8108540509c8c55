/*
 * Bit flags for tag access; Read | Write gives 3 for both.
 */
using System;

namespace Briretec.Mos.Core.Tags
{
    [Flags]
    public enum MonTagAccessRights : long
    {
        None = 0,

        Read = 1,

        Write = 2
    }
}
