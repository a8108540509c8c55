/*
 * Event data for a structural change of a runtime object: the mode, the affected child, which is
 * required and throws ArgumentNullException when null, and a progress reporter that is not
 * null-checked.
 */
using System;

namespace Briretec.Mos.Core.Runtime
{
    public class MonRuntimeStructureChangedArgs : EventArgs
    {
        public MonRuntimeStructureChangedArgs(MonRuntimeStructureChangedMode mode, IMonRuntimeObject child,
            MonProgressReporter reporter)
        {
            Mode = mode;
            Child = child ?? throw new ArgumentNullException(nameof(child));
            Reporter = reporter;
        }


        public IMonRuntimeObject Child { get; }

        public MonRuntimeStructureChangedMode Mode { get; }

        public MonProgressReporter Reporter { get; }
    }
}
