using System;

namespace Briretec.Mos.Core.Assembler
{
    /// <summary>
    /// Where the summary of an object's settings is shown.
    /// </summary>
    [Flags]
    public enum VisibleObjectSummaries
    {
        None = 0,
        InDevice = 1,
        InModule = 2
    }
}
