using System;
using PostSharp.Extensibility;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Tracked objects whose identity is their immutable stamp, which also makes them usable as
    /// ordered keys.
    /// </summary>
    public abstract class MonStampIdObject<TParent, TRTObject, TPrototype> : MonTrackingObject<MonStampId, TParent, TRTObject, TPrototype>,
        IMonIndexInfoProvider
        where TParent : IMonContextDependent, IMonTrackingObject
        where TRTObject : IMonRuntimeObject
        where TPrototype : IMonObjectPrototype
    {
        #region Implementation of IMonIndexInfoProvider

        /// <summary>
        /// The object acts as its own index, so a container reads its key directly from the object.
        /// </summary>
        IMonIndexInfo IMonIndexInfoProvider.Index => this;

        #endregion
    }
}
