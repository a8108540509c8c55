using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Stores.Common;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Rest
{
    /// <summary>
    /// Editable copy of a REST store provider: the endpoint, the HTTP header and method, and the
    /// script that builds the messages.
    /// </summary>
    public sealed class MonRestStoreProviderPrototype :
        MonRemoteStoreProviderPrototype<MonRestStoreProvider>, IMonCommonRestStoreProvider
    {
        #region Constructors

        [JsonConstructor]
        MonRestStoreProviderPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        internal MonRestStoreProviderPrototype(MonRestStoreProvider original, MonPrototypeSettings settings) :
            base(original, settings)
        {
            Url = original.Url;
            // The header map is copied, so later edits of the prototype do not reach the store.
            HttpHeader = new MonHttpHeaderMap(original.HttpHeader);
            HttpMethod = original.HttpMethod;
            MessageScript = original.MessageScript;
            UserAgent = original.UserAgent;
            SecretString = original.SecretString;
        }

        #endregion

        #region Protected methods

        protected override MonRestStoreProvider CreateObject(MonStoreManager owner, MonTextId newId,
            MonInstanceOptions options)
            => owner.CreateStoreProviderInternal<MonRestStoreProvider>(newId, options);

        protected override void Fill(MonRestStoreProvider newObject)
        {
            base.Fill(newObject);

            newObject.Url = Url;
            newObject.HttpHeader = new MonHttpHeaderMap(HttpHeader);
            newObject.HttpMethod = HttpMethod;
            newObject.MessageScript = MessageScript;
            newObject.UserAgent = UserAgent;
            newObject.SecretString = SecretString;
        }

        #endregion

        #region Properties

        public string Url { get; set; }

        public MonHttpHeaderMap HttpHeader { get; set; }

        public MonHttpMethodType HttpMethod { get; set; }

        public string MessageScript { get; set; }

        public string UserAgent { get; set; }

        [JsonConverter(typeof(MonXorEncryptJsonConverter))]
        public string SecretString { get; set; }

        #endregion
    }
}
