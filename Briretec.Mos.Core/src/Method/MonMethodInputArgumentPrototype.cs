using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Method
{
    /// <summary>
    /// Template for one method input argument; it creates the real argument through the owning
    /// expression when applied.
    /// </summary>
    public sealed class MonMethodInputArgumentPrototype : MonMethodArgumentPrototype<MonMethodInputArgument>, IMonMethodInputArgumentPrototype
    {
        /// <summary>
        /// Only this assembly creates these templates from an existing argument; callers go through
        /// Clone or GetKnownPrototype.
        /// </summary>
        internal MonMethodInputArgumentPrototype(MonMethodInputArgument original, MonPrototypeSettings settings)
            : base(original, settings)
        {
        }

        /// <remarks>
        /// <para>
        /// The user should call <see cref="Clone"/> or <see cref="MonObjectPrototype{MonExpression, TObject, MonTextId}.GetKnownPrototype"/> method to create prototypes.
        /// And the recommendation below is applicable only for versioning as deserialization is only a small sub scenario in this situation.
        /// This constructor is kept to support deserialization.<br />
        /// Default constructor is kept to support future versions of MOS with custom <see cref="MonMethodInputArgumentPrototype"/> implementations!
        /// </para>
        /// </remarks>
        /// <exclude/>
        [JsonConstructor]
        private MonMethodInputArgumentPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        /// <summary>
        /// The new argument is added to the owner's input argument list, so it takes part in that
        /// owner's argument set rather than standing alone.
        /// </summary>
        protected override MonMethodInputArgument CreateObject(MonExpression owner, MonTextId newId, MonInstanceOptions options)
        {
            // The options are passed on unchanged, so instance settings chosen by the caller still
            // apply to the added argument.
            return owner.AddMethodInputArgumentInternal(newId, options);
        }
    }
}
