/*
 * REST store settings over the remote store provider: target URL, header map, POST or PUT method,
 * a message script, user agent and a secret string.
 */
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.Rest
{
    public interface IMonCommonRestStoreProvider : Common.IMonCommonRemoteStoreProvider
    {
        string Url { get; set; }

        MonHttpHeaderMap HttpHeader { get; set; }

        MonHttpMethodType HttpMethod { get; set; }

        string MessageScript { get; set; }

        string UserAgent { get; set; }

        string SecretString { get; set; }
    }
}
