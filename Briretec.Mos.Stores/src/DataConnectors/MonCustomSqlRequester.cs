/*
 * Base for requesters whose query is a user-editable Scriban template. A newly created device gets
 * a default template built from its connector's DefaultQueryText, while the stamp-based
 * constructor leaves Template unassigned. The static helpers build that default: a comment header,
 * then a branch that renders the query only for the da-read operation and raises a not-supported
 * error for any other operation.
 */
using System.ComponentModel;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Metadata;
using Newtonsoft.Json;
using Scriban;

namespace Briretec.Mos.Stores.DataConnectors
{
    [MonObjectMetadata(typeof(MonConnectorMetadata), "CustomRequestProperties")]
    public abstract class MonCustomSqlRequester<TRuntime, TOwner, TPrototype, TAddress> : MonSqlRequester<TRuntime, TOwner, TPrototype, TAddress>, IMonCustomSqlRequester
        where TRuntime : IMonRuntimeDeviceBase
        where TOwner : IMonDatabaseChannel
        where TPrototype : IMonCustomSqlRequesterPrototype
        where TAddress : IMonConnectorAddress
    {
        protected MonCustomSqlRequester(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
        {
            // Find throws for an unknown type, so ConnectorType must resolve to one of the four
            // handled types when this constructor runs.
            var connCaps = MonConnectorCapabilities.Find(ConnectorType);
            Template = GenerateDefaultQueryTemplate(connCaps.DefaultQueryText);
        }

        protected MonCustomSqlRequester(MonTextId id, MonObjectStamp stamp, IMonSubDevice[] subDevices) : base(id, stamp, subDevices)
        {
        }

        [DisplayName("Template")]
        [Category("Query Template")]
        [MonCallerAccess(IsAllowed = true), MonPermission(MonDevicePermissions.UpdateDevice)]
        public string Template
        {
            get => this._queryTemplate;
            set => this._queryTemplate = value;
        }

        public static string GetDefaultQueryTemplateComments()
        {
            return
@"{{-
	## We use Scriban as an engine for query templating. For more information, 
    please refer to " + MonBranding.Current.DocsSiteUrl + @" or https://scriban.github.io/ ##
-}}";
        }

        /// <summary>
        /// For Postgres, the result is the header followed by an if block. That block emits select
        /// * from some_schema.some_table limit 1000 when context.operation is da-read, and
        /// otherwise calls the throw function with the operation name appended to its message.
        /// </summary>
        public static string GenerateDefaultQueryTemplate(string text)
        {
            // The prefix joins with utils to form the template function name, giving mos_utils or
            // xutils depending on branding.
            string scribanFunctionAlliase = MonBranding.Current.IsOwner ? "mos_" : "x";
            return GetDefaultQueryTemplateComments() + @"

{{- if context.operation == ""da-read"" -}}

    " + text + @"

{{- else -}} 
{{- " + scribanFunctionAlliase + @"utils.throw_not_supported ""Operation is not supported: "" + context.operation -}}
{{- end -}}";
        }

        /// <summary>
        /// Backing storage for Template. The aspect settings tie it to the Template property by
        /// name, so renaming that property requires updating the string.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[]{"Template"})]
        private string _queryTemplate { get; set; }
    }
}
