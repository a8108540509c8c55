using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// Represents structures used to create instances of the <see cref="MonNsTableItem"/> class.
    /// </summary>
    public sealed class MonNsTableItemPrototype : MonObjectPrototype<MonRestRequester, MonNsTableItem, MonUidId>, IMonNsTableItemPrototype
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonNsTableItemPrototype"/> class.
        /// </summary>
        /// <param name="original">The original object.</param>
        /// <param name="settings">Prototype settings.</param>
        public MonNsTableItemPrototype(MonNsTableItem original, MonPrototypeSettings settings) : base(original, settings)
        {
            // Copies the namespace entry's values so the prototype can recreate the item later
            // without keeping the original alive.
            Prefix = original.Prefix;
            Uri = original.Uri;
        }

        /// <summary>
        /// Used when deserializing; Prefix and Uri are then set through their public setters from
        /// the JSON.
        /// </summary>
        [JsonConstructor]
        private MonNsTableItemPrototype(MonUidId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        /// <inheritdoc />
        protected override MonNsTableItem CreateObject(MonRestRequester owner, MonUidId newId, MonInstanceOptions options)
        {
            // The owning requester creates and registers the new item; Fill then copies the values
            // onto it.
            return owner.AddNsTableItemInternal(newId, options);
        }

        /// <inheritdoc />
        protected override void Fill(MonNsTableItem newObject)
        {
            // Base fill runs first so the prototype's own Prefix and Uri are applied last.
            base.Fill(newObject);
            newObject.Prefix = Prefix;
            newObject.Uri = Uri;
        }

        private string prefix;
        /// <summary>
        /// Namespace prefix.
        /// </summary>
        public string Prefix
        {
            get { return prefix; }
            set { prefix = value; }
        }

        private string uri;
        /// <summary>
        /// Namespace URI.
        /// </summary>
        public string Uri
        {
            get { return uri; }
            set { uri = value; }
        }
    }
}
