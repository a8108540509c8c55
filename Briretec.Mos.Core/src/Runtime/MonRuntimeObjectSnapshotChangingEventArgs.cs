/*
 * Event data holding a single prototype, the previous one, stored as given without a null check.
 */
using System;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Runtime
{
    public class MonRuntimeObjectSnapshotChangingEventArgs : EventArgs
    {
        public MonRuntimeObjectSnapshotChangingEventArgs([NotNull] IMonObjectPrototype previousPrototype)
        {
            PreviousPrototype = previousPrototype;
        }


        public IMonObjectPrototype PreviousPrototype { get; }
    }
}
