/*
 * Configures a store that sends time-series samples to an HTTP endpoint and reads no history back.
 * A user-editable message script turns each batch of series and samples into a request body. The
 * other settings are plain properties: URL, headers, method, user agent and a secret string, plus
 * defaults for batch sizes and username. Addresses carry no information: every series gets the
 * same not-used address, whatever text is parsed. The actual sending is left to a runtime instance
 * obtained from MonRuntimeFactory.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Metadata;
using Briretec.Mos.Stores.Rest.Addresses;
using Briretec.Mos.Stores.Rest.Runtime;
using DiffMatchPatch;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Rest
{
    /// <summary>
    /// The metadata attribute links this provider to MonDataStoreMetadata, with the resource names
    /// for property captions and their display order.
    /// </summary>
    [MonObjectMetadata(typeof(MonDataStoreMetadata), "RestStoreProviderProperties", "RestStoreProviderPropertiesOrder")]
    [DisplayName("REST Store")]
    public sealed class MonRestStoreProvider : MonSslStoreProvider<IMonRuntimeRestStoreProvider, MonRestStoreProviderPrototype>, IMonRestStoreProvider
    {
        #region Declarations

        /// <summary>
        /// Initial value of Url for a newly created provider.
        /// </summary>
        public const string DEFAULT_URL = "http://localhost:8086/write?db=briretecdb&precision=ms";
        public const MonHttpMethodType DEFAULT_HTTP_METHOD = MonHttpMethodType.Post;
        /// <summary>
        /// The script builds one text line per sample and joins lines with '\n', adding no trailing
        /// break. For example, the sample value 280.871243 with status 0 at 1591172295193 ms on the
        /// series Plant.Generator1.Power becomes "rest_measures,ts_path=Plant.Generator1.Power
        /// value=280.87124,status=0 1591172295193". The value is fixed to 5 decimals and the time
        /// is in epoch milliseconds. Spaces, commas and equals signs in the path are escaped with
        /// a backslash.
        /// </summary>
        public const string DEFAULT_MESSAGE_SCRIPT = @"var message = new RestRequestMessage();

var body = '';
var firstLine = true;

// Cyclically processing each time series
for (var i = 0; i < dataContext.series.length; i++)
{
    var ts = dataContext.series[i];

	// Cyclically processing each sample of the current ts
    for (var j = 0; j < ts.samples.length; j++)
    {
        if (!firstLine)
            body += '\n'; // If at least one line is added, we insert the line break character
        
        var sample = ts.samples[j];

		// Generating a string like this:
		// rest_measures,ts_path=Plant.Generator1.Power\ full.kWh value=280.87124,status=0 1591172295193
		
        body += 'rest_measures,ts_path=' + ts.path.replace(/[ ,=]/g, function (c) { return '\\' + c; }) 
        + ' value=' + sample.value.toFixed(5) 
        + ',status=' + sample.status 
        + ' ' + sample.time.getTime();
        
        firstLine = false;
    }    
}

// Specifying the final string as the HTTP request body
message.body = body;

return message;";

        /// <summary>
        /// Initial UserAgent value, used until a user sets another.
        /// </summary>
        public const string DEFAULT_USER_AGENT = "Briretec REST Store";
        public const string DEFAULT_SECRET_STRING = "";
        /// <summary>
        /// Default batch limits handed to the base class through DefaultSamplesPerRequest and
        /// DefaultSeriesPerRequest below; both are 100.
        /// </summary>
        public const int DEFAULT_SAMPLES_PER_REQUEST = 100;
        public const int DEFAULT_SERIES_PER_REQUEST = 100;
        public const string DEFAULT_USERNAME = "superhero";

        /// <summary>
        /// Captions shared by the DisplayName attributes on the properties below, so each label is
        /// defined once.
        /// </summary>
        public const string URL_DISPLAY_NAME = "URL";
        public const string HTTP_HEADER_DISPLAY_NAME = "HTTP Header";
        public const string HTTP_METHOD_DISPLAY_NAME = "HTTP Method";
        public const string MESSAGE_SCRIPT_DISPLAY_NAME = "Message script";
        public const string USER_AGENT_DISPLAY_NAME = "User Agent";
        public const string SECRET_STRING_DISPLAY_NAME = "Secret String";

        #endregion

        #region Overrides of MonStoreWithTransactionsProvider

        /// <summary>
        /// Any child-item change that reaches this handler raises NotSupportedException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args) => throw new NotSupportedException();

        #endregion

        #region Overrides of MonStoreProvider<IMonRuntimeRestStoreProvider,ITransactionalStoreProviderPrototype>

        /// <summary>
        /// Each call builds a new prototype bound to this provider with the given settings.
        /// </summary>
        public override MonRestStoreProviderPrototype GetKnownPrototype(MonPrototypeSettings settings) => new MonRestStoreProviderPrototype(this, settings);

        #endregion

        #region Overrides of MonStoreProvider

        /// <summary>
        /// The address text and the series are ignored, so every series parses to the same not-used
        /// address kind regardless of what string was stored.
        /// </summary>
        public override IMonStoreAddressPrototype ParseAddress(MonTimeSeries timeSeries, string str, MonPrototypeSettings settings)
            => new MonRestStoreNotUsedAddressPrototype(settings);

        /// <summary>
        /// Accepts a set only if every type is MonRestStoreNotUsedAddress or derives from it; one
        /// other type makes the result false, and an empty array yields true.
        /// </summary>
        public override bool IsSupportedAddressTypes(Type[] addressTypes)
            => addressTypes.All(x => typeof(MonRestStoreNotUsedAddress).IsAssignableFrom(x));

        /// <summary>
        /// Matches ParseAddress, so a default address and a parsed one are of the same kind.
        /// </summary>
        public override IMonStoreAddressPrototype GetDefaultStoreAddress(MonTimeSeries timeSeries, MonPrototypeSettings settings)
            => new MonRestStoreNotUsedAddressPrototype(settings);

        #endregion

        #region Overrides of MonSslStoreProvider

        /// <summary>
        /// Feeds DEFAULT_SAMPLES_PER_REQUEST to the base class as its default batch size.
        /// </summary>
        protected override int DefaultSamplesPerRequest => DEFAULT_SAMPLES_PER_REQUEST;

        protected override int DefaultSeriesPerRequest => DEFAULT_SERIES_PER_REQUEST;

        /// <summary>
        /// Supplies DEFAULT_USERNAME as the base class's default username.
        /// </summary>
        protected override string DefaultUsername => DEFAULT_USERNAME;
         
        /// <summary>
        /// The runtime counterpart that does the work is created by the factory from this
        /// configuration object.
        /// </summary>
        protected override IMonRuntimeRestStoreProvider GetRuntimeInstanceImpl() => MonRuntimeFactory.CreateInstance<IMonRuntimeRestStoreProvider, MonRestStoreProvider>(this);

        #endregion

        #region Overrides of MonCommonStoreProvider

        /// <summary>
        /// Reports that history reads are unsupported, so this store only receives data.
        /// </summary>
        public override bool SupportedHistoryRead => false;

        #endregion

        #region Methods

        /// <summary>
        /// Callers need the UpdateStore permission, the same one the property setters below
        /// require.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName("Update message script")]
        public void UpdateMessageScript(MonCodePatch[] patches)
        {
            // The patches are applied in array order to the current MessageScript.
            // diff_match_patch returns an array whose first element is the patched text and whose
            // second holds one success flag per patch.
            var patchText = new diff_match_patch().patch_apply(patches.Select(x => x.Patch).ToList(), MessageScript);
            // Only the text is taken, so a caller cannot tell from this method whether every patch
            // applied. It is set as the replay of a property update, so the change is recorded.
            MonPropertyCallerInfo.Set(this, nameof(MessageScript), patchText[0]);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Each MonAspectSettings names the property the field backs, tying field changes to that
        /// property.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(Url) })]
        private string _url = DEFAULT_URL;

        [MonAspectSettings(RelatedProperties = new[] { nameof(HttpHeader) })]
        private MonHttpHeaderMap _httpHeader = new MonHttpHeaderMap();

        [MonAspectSettings(RelatedProperties = new[] { nameof(HttpMethod) })]
        private MonHttpMethodType _httpMethod;

        /// <summary>
        /// Names both MessageScript and IMonCommonScript.Code, since the explicit Code member below
        /// reads and writes this same field.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(MessageScript), nameof(IMonCommonScript.Code) })]
        private string _messageScript = DEFAULT_MESSAGE_SCRIPT;

        [MonAspectSettings(RelatedProperties = new[] { nameof(UserAgent) })]
        private string _userAgent = DEFAULT_USER_AGENT;

        [MonAspectSettings(RelatedProperties = new[] { nameof(SecretString) })]
        private string _secretString = DEFAULT_SECRET_STRING;

        #endregion

        #region IMonCommonRestStoreProvider Members
        
        #region Url

        /// <summary>
        /// HTTP URL address. 
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(URL_DISPLAY_NAME)]
        [Category("General")]
		[MonSubCategory("Main")]
        public string Url
        {
            get => _url;
            set => _url = value;
        }

        #endregion

        #region HttpHeader
        /// <summary>
        /// The value of the header of an HTTP request. 
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(HTTP_HEADER_DISPLAY_NAME)]
        [Category("General")]
		[MonSubCategory("Main")]
        public MonHttpHeaderMap HttpHeader
        {
            get => _httpHeader;
            set => _httpHeader = value;
        }
        #endregion

        #region HttpMethod
        /// <summary>
        /// Specifies the HTTP method. 
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(HTTP_METHOD_DISPLAY_NAME)]
        [Category("General")]
		[MonSubCategory("Main")]
        public MonHttpMethodType HttpMethod
        {
            get => _httpMethod;
            set => _httpMethod = value;
        }
        #endregion
        #endregion

        #region IMonCommonClientRestStoreProvider Members
        #region MessageScript

        /// <summary>
        /// A script that is used to create HTTP request messages.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(MESSAGE_SCRIPT_DISPLAY_NAME)]
        [Category("Message")]
        public string MessageScript
        {
            get => _messageScript;
            set => _messageScript = value;
        }
        #endregion
        #region UserAgent

        /// <summary>
        /// User Agent header value.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(USER_AGENT_DISPLAY_NAME)]
        [Category("General")]
		[MonSubCategory("Main")]
        public string UserAgent
        {
            get => _userAgent;
            set => _userAgent = value;
        }

        #endregion


        #region SecretString

        /// <summary>
        /// Hide and IgnoreSerializationForClient mark this value as excluded from transaction views
        /// and client-side JSON. Its JSON form goes through MonXorEncryptJsonConverter.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonStorePermissions.UpdateStore)]
        [DisplayName(SECRET_STRING_DISPLAY_NAME)]
        [MonTransactionSettings(Hide = true)]
        [MonJsonMemberSettings(IgnoreSerializationForClient = true)]
        [JsonConverter(typeof(MonXorEncryptJsonConverter))]
        [Category("General")]
		[MonSubCategory("Main")]
        public string SecretString
        {
            get => _secretString;
            set => _secretString = value;
        }
        #endregion
        #endregion

        #region IMonScript Members

        /// <summary>
        /// Lets code that handles any IMonCommonScript edit the message script; get and set go
        /// through MessageScript.
        /// </summary>
        string IMonCommonScript.Code
        {
            get => MessageScript;
            set => MessageScript = value;
        }

        /// <summary>
        /// Generic patch edits take the same path as UpdateMessageScript, ending in a recorded
        /// MessageScript update.
        /// </summary>
        void IMonScript.UpdateCode(MonCodePatch[] patches) => UpdateMessageScript(patches);

        #endregion

        #region Constructors

        /// <summary>
        /// Both constructors only forward to the base class; this one takes a context and instance
        /// options, the other an id and object stamp.
        /// </summary>
        protected MonRestStoreProvider(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
        {
        }

        protected MonRestStoreProvider(MonTextId id, MonObjectStamp stamp) : base(id, stamp)
        {
        }

        #endregion
    }
}
