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
        FullChanges,

        // The names the data storage gives to the states: section changes only, or sections that
        // were moved or dropped, so that all of them are written again.
        Modified = PartialChanges,
        Collapsed = FullChanges
    }
}
