/*
 * Captures a REST requester's template, endpoint and HTTP method into a JSON-serializable
 * prototype, and writes those values back onto a new requester created under a REST channel.
 * CreateObject builds the new instance as a sub-device of the owning channel, and Fill copies the
 * stored values onto it. Child prototypes are filtered by type to yield HTTP headers, query
 * parameters and namespace table items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Metadata;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// Mon rest request prototype.
    /// </summary>
    [MonObjectMetadata(typeof(MonConnectorMetadata), nameof(MonConnectorMetadata.RestRequestProperties),
        nameof(MonConnectorMetadata.ImplRequestPropertiesOrder))]
    public class MonRestRequesterPrototype : MonAbstractRequesterPrototype<IMonRestChannel, MonRestRequester>,
        IMonRestRequesterPrototype
    {
        /// <summary>
        /// Copies the three REST-specific values from the source requester when the prototype is
        /// taken.
        /// </summary>
        public MonRestRequesterPrototype(MonRestRequester original, MonPrototypeSettings settings) : base(original,
            settings)
        {
            Template = original.Template;
            Endpoint = original.Endpoint;
            HttpMethod = original.HttpMethod;
        }

        /// <summary>
        /// Deserialization path: this constructor does not set Template, Endpoint or HttpMethod.
        /// </summary>
        [JsonConstructor]
        private MonRestRequesterPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        protected override void Fill(MonRestRequester newObject)
        {
            // Base settings are applied before the REST-specific values are written.
            base.Fill(newObject);
            newObject.Template = Template;
            newObject.Endpoint = Endpoint;
            newObject.HttpMethod = HttpMethod;
        }

        protected override MonRestRequester CreateObject(IMonRestChannel owner, MonTextId newId,
            MonInstanceOptions options)
        {
            // The cast reaches CreateSubDevice so the requester is created under this channel; it
            // throws InvalidCastException if owner does not implement that internal interface.
            return ((IMonDeviceBaseInternal)owner).CreateSubDevice<MonRestRequester>(newId, options);
        }

        public override MonConnectorType ConnectorType => MonConnectorType.Rest;


        /// <summary>
        /// A null ChildPrototypes yields an empty array rather than null, and no matching children
        /// yields an empty sequence.
        /// </summary>
        public IEnumerable<IMonRestParameterPrototype> GetHttpHeaders() =>
            ChildPrototypes?.OfType<IMonRestParameterPrototype>()
                .Where(x => x.Kind == MonRestParameterKind.HttpHeader) ?? Array.Empty<IMonRestParameterPrototype>();

        public IEnumerable<IMonRestParameterPrototype> GetQueryParams() =>
            ChildPrototypes?.OfType<IMonRestParameterPrototype>()
                .Where(x => x.Kind == MonRestParameterKind.QueryParam) ?? Array.Empty<IMonRestParameterPrototype>();

        /// <summary>
        /// Unlike the header and query lists, this returns every namespace-table child with no kind
        /// filter.
        /// </summary>
        public IEnumerable<IMonNsTableItemPrototype> GetNsTable() =>
            ChildPrototypes?.OfType<IMonNsTableItemPrototype>() ?? Array.Empty<IMonNsTableItemPrototype>();

        public string Template
        {
            get; set;
        }

        public string Endpoint
        {
            get; set;
        }

        public MonRestRequestMethod HttpMethod
        {
            get; set;
        }
    }
}
