using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// <para><i>en:</i> Represents an object with only one id (the <see cref="MonSingleId"/>, hence the name).</para>
    /// <para><i>de:</i> Stellt eine Klasse mit nur einer id dar (die <see cref="MonSingleId"/>, daher wieder Name).</para>
    /// </summary>
    public abstract class MonSingleIdObject<TParent, TRTObject, TPrototype> : MonTrackingObject<MonSingleId, TParent, TRTObject, TPrototype>
        where TRTObject : IMonRuntimeObject
        where TPrototype : IMonObjectPrototype
        where TParent : IMonContextDependent, IMonTrackingObject
    {
        #region Constructors

        /// <summary>
        /// <para><i>en:</i> Initializes a new instance of the <see cref="MonSingleIdObject{TParent,TRTObject,TPrototype}"/>.</para>
        /// <para><i>de:</i> Initialisiert eine Instanz der <see cref="MonSingleIdObject{TParent,TRTObject,TPrototype}"/>.</para>
        /// </summary>
        /// <param name="context">
        /// <para><i>en:</i> The context to which this instance belongs.</para>
        /// <para><i>de:</i> Der Kontext, zu dem diese Instanz gehört.</para>
        /// </param>
        /// <param name="options"><para><i>en:</i> The instance options.</para>
        /// <para><i>de:</i> Die Instanzoptionen.</para></param>
        protected MonSingleIdObject([NotNull] IMonContext context, MonInstanceOptions options) : base(context, MonSingleId.Id, options)
        {
        }

        /// <summary>
        /// <para><i>en:</i> Initializes a new instance of the <see cref="MonSingleIdObject{TParent,TRTObject,TPrototype}"/> class.</para>
        /// <para><i>de:</i> Initialisiert eine Instanz der <see cref="MonSingleIdObject{TParent,TRTObject,TPrototype}"/> class.</para>
        /// </summary>
        /// <param name="stamp">
        /// <para><i>en:</i> The deserialization stamp.</para>
        /// <para><i>de:</i> Der deserialisierung stempel.</para>
        /// </param>
        [JsonConstructor]
        protected MonSingleIdObject(MonObjectStamp stamp) : base(MonSingleId.Id, stamp)
        {
        }

        #endregion
    }
}
