/*
 * Base for tracking objects keyed by a numeric id. Both constructors pass their arguments straight
 * to MonTrackingObject and add no state of their own.
 */
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Properties;
using PostSharp.Reflection;
using Briretec.Mos.Core.Json;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    public abstract class MonNumericIdObject<TParent, TRTObject, TPrototype> : MonTrackingObject<MonNumericId, TParent, TRTObject, TPrototype>
        where TParent : IMonContextDependent, IMonTrackingObject
        where TRTObject : IMonRuntimeObject
        where TPrototype : IMonObjectPrototype
    {
        /// <summary>
        /// Builds the object inside a context with the given id and instance options.
        /// </summary>
        protected MonNumericIdObject([NotNull]IMonContext context, MonNumericId id, MonInstanceOptions options) : base(context, id, options)
        {

        }

        /// <summary>
        /// Json.NET calls this constructor when deserializing, rebuilding the object from the
        /// stored id and stamp without a context.
        /// </summary>
        [JsonConstructor]
        protected MonNumericIdObject(MonNumericId id, MonObjectStamp stamp) : base(id, stamp)
        {
        }
    }    
}
