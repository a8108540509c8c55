using Briretec.Mos.Core.ObjectModel.Collections;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Encapsulates all functions that are required for most objects identified by a unique id
    /// </summary>
    /// <typeparam name="TParent">The type of the parent.</typeparam>
    /// <typeparam name="TRTObject">The type of the runtime object.</typeparam>
    /// <typeparam name="TPrototype">The type of the prototype.</typeparam>
    public abstract class MonUidIdObject<TParent, TRTObject, TPrototype> : MonTrackingObject<MonUidId, TParent, TRTObject, TPrototype>,
        IMonIndexInfoProvider
        where TParent : IMonContextDependent, IMonTrackingObject
        where TRTObject : Runtime.IMonRuntimeObject
        where TPrototype : IMonObjectPrototype
    {
        IMonIndexInfo IMonIndexInfoProvider.Index { get; } = new MonHybridIndexInfo(1);

        protected MonUidIdObject([NotNull] IMonContext context, MonUidId id, MonInstanceOptions options) : base(context, id, options)
        {
        }

        [JsonConstructor]
        protected MonUidIdObject(MonUidId id, MonObjectStamp stamp) : base(id, stamp)
        {
        }
    }
}
