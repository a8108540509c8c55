/*
 * Copies a shared REST header's Header and Text strings into a prototype and recreates the header
 * under a channel. CreateObject adds a new header with the given id to the owning channel, and
 * Fill then copies both strings onto it after the base fill. The collection class holds a
 * channel's headers in an ordered container keyed by MonUidId.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Briretec.Mos.Stores.DataConnectors
{
    public sealed class MonRestSharedHeaderPrototype : MonObjectPrototype<MonRestChannel, MonRestSharedHeader, MonUidId>, IMonRestSharedHeaderPrototype
    {
        private string _header;
        private string _text;

        public MonRestSharedHeaderPrototype(MonRestSharedHeader original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            this.Header = original.Header;
            this.Text = original.Text;
        }

        /// <summary>
        /// Json.NET entry point; Header and Text are assigned afterwards through their public
        /// setters.
        /// </summary>
        [JsonConstructor]
        private MonRestSharedHeaderPrototype(MonUidId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        protected override MonRestSharedHeader CreateObject(MonRestChannel owner, MonUidId newId, MonInstanceOptions options)
        {
            // The channel creates and registers the header itself, so this prototype never
            // constructs a MonRestSharedHeader directly.
            return owner.AddHeaderInternal(newId, options);
        }

        protected override void Fill(MonRestSharedHeader newObject)
        {
            base.Fill(newObject);

            newObject.Header = this.Header;
            newObject.Text = this.Text;
        }

        public string Header { get => _header; set => _header = value; }
        public string Text { get => _text; set => _text = value; }
    }

    public sealed class MonRestSharedHeaderCollection : MonOrderedObjectContainer<MonUidId, IMonRestSharedHeader, MonRestChannel>
    {
        public MonRestSharedHeaderCollection(MonRestChannel owner, IEnumerable<IMonRestSharedHeader> items)
            : base(owner, items, MonInternalCollectionKind.SimpleCollection)
        {
        }
    }
}
