/*
 * Serves as the base for tracking objects whose ID is a MonStampId. These objects also expose
 * their own index info through IMonIndexInfoProvider. One constructor builds a new object inside a
 * context. The other is used when JSON is read and takes an already known ID and stamp.
 */
using System;
using PostSharp.Extensibility;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Runtime;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    public abstract class MonStampIdObject<TParent, TRTObject, TPrototype> : MonTrackingObject<MonStampId, TParent, TRTObject, TPrototype>,
        IMonIndexInfoProvider
        where TParent : IMonContextDependent, IMonTrackingObject
        where TRTObject : IMonRuntimeObject
        where TPrototype : IMonObjectPrototype
    {
        #region Implementation of IMonIndexInfoProvider

        /// <summary>
        /// Each object keeps its own position in every ordered container that holds it.
        /// </summary>
        IMonIndexInfo IMonIndexInfoProvider.Index { get; } = new MonHybridIndexInfo(1);

        #endregion

        protected MonStampIdObject([NotNull] IMonContext context, MonStampId id, MonInstanceOptions options) : base(context, id, options)
        {
        }

        /// <summary>
        /// The context is not passed here, so objects read from JSON are built without one.
        /// </summary>
        [JsonConstructor]
        protected MonStampIdObject(MonStampId id, MonObjectStamp stamp) : base(id, stamp)
        {
        }
    }
}
