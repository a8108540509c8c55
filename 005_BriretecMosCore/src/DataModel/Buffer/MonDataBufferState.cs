using System;

namespace Briretec.Mos.Core.DataModel.Buffer
{
    /// <summary>
    /// Implicit values run Unchanged 0, PartialChanges 1, FullChanges 2. Reordering the members
    /// changes those numbers.
    /// </summary>
    public enum MonDataBufferState
    {
        Unchanged,
        PartialChanges,
        FullChanges
    }
}
