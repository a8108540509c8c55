using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Method
{
    /// <summary>
    /// Template for one method output argument; applying it adds a new output argument to the
    /// owning expression.
    /// </summary>
    public sealed class MonMethodOutputArgumentPrototype : MonMethodArgumentPrototype<MonMethodOutputArgument>, IMonMethodOutputArgumentPrototype
    {
        /// <summary>
        /// Only this assembly creates these templates from an existing argument; callers go through
        /// Clone or GetKnownPrototype.
        /// </summary>
        internal MonMethodOutputArgumentPrototype(MonMethodOutputArgument original, MonPrototypeSettings settings)
            : base(original, settings)
        {
        }

        /// <remarks>
        /// <para>
        /// The user should call <see cref="Clone"/> or <see cref="MonObjectPrototype{MonExpression, TObject, MonTextId}.GetKnownPrototype"/> method to create prototypes.
        /// And the recommendation below is applicable only for versioning as deserialization is only a small sub scenario in this situation.
        /// This constructor is kept to support deserialization.<br />
        /// Default constructor is kept to support future versions of MOS with custom <see cref="MonMethodOutputArgumentPrototype"/> implementations!
        /// </para>
        /// </remarks>
        /// <exclude/>
        [JsonConstructor]
        private MonMethodOutputArgumentPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        /// <summary>
        /// The new argument is added to the owner's output argument list instead of standing alone.
        /// </summary>
        protected override MonMethodOutputArgument CreateObject(MonExpression owner, MonTextId newId, MonInstanceOptions options)
        {
            // The options are passed on unchanged, so instance settings chosen by the caller still
            // apply.
            return owner.AddMethodOutputArgumentInternal(newId, options);
        }
    }
}
