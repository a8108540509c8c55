/*
 * Event data holding the prototype before and after a snapshot change; only the previous prototype
 * may be null, and neither is checked for null.
 */
using System;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Runtime
{
    public class MonRuntimeObjectSnapshotChangedEventArgs : EventArgs
    {
        public MonRuntimeObjectSnapshotChangedEventArgs([CanBeNull] IMonObjectPrototype previousPrototype,
            [NotNull] IMonObjectPrototype currentPrototype)
        {
            PreviousPrototype = previousPrototype;
            CurrentPrototype = currentPrototype;
        }


        public IMonObjectPrototype PreviousPrototype { get; }

        public IMonObjectPrototype CurrentPrototype { get; }
    }
}
