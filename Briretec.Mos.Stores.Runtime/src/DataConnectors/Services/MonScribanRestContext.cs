using System.Linq;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Implements functionality Scriban context for an STL template.
    /// </summary>
    public class MonScribanRestContext : MonScribanContextBase
    {
        /// <summary>
        /// URL origin of the REST API endpoint, regardless the endpoint used in the client.json.
        /// </summary>
        public string UrlOrigin { get; }


        /// <summary>
        /// Endpoint of the REST API. Can be also changed in the runtime in template.
        /// </summary>
        public string Endpoint { get; }


        /// <summary>
        /// HTTP method used in request.
        /// </summary>
        public MonRestRequestMethod HttpMethod { get; }


        /// <summary>
        /// A collection of request headers.
        /// </summary>
        public MonScribanRestCollection Headers { get; }


        /// <summary>
        /// A collection of URL query parameters.
        /// </summary>
        public MonScribanRestCollection QueryParams { get; }


        /// <summary>
        /// Initializes script context for STL translator.
        /// </summary>
        public MonScribanRestContext(IMonAbstractRequesterPrototype prototype, MonRestRequestOptions options, IMonConnectorObtainService dsos, IMonParameterConverterService pcs)
          : base(prototype, options, dsos, pcs)
        {
            // All request parts are taken from the options once; the properties have no setters.
            UrlOrigin = options.UrlOrigin;
            Endpoint = options.Endpoint;
            HttpMethod = options.HttpMethod;
            Headers = new MonScribanRestCollection(options.Headers);

            // Query parameters are never marked as content, so the third flag is always false for
            // them.
            var queryParams = options.QueryParameters.Select(x => (x.Item1, x.Item2, false));
            QueryParams = new MonScribanRestCollection(queryParams);
        }


        /// <summary>
        /// Controls how parameterized queries are handled.
        /// </summary>
        public override MonScribanSqlParameter AddOrUpdateParameter(string ident, object value, MonConnectorAddressQualifier? qualifier, bool isTimestamp, MonScribanContextBase context)
        {
            // REST requests do not use SQL parameters, so any template call to add one fails.
            throw new System.NotSupportedException();
        }
    }
}
