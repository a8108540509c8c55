/*
 * Builds URLs with query parameters and classifies header names. BuildUri forms a URL from scheme,
 * host, port and path, then passes it to AddParameters. AddParameters merges the pairs into any
 * query already in the URL. IsContentHeader checks a name against a fixed set.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Briretec.Mos.Core.Utils
{
    public static class MonUriUtils
    {
        public static string AddParameters(string url, IEnumerable<(string, string)> parameters)
        {
            var builder = new UriBuilder(url);
            var nameValueCollection = HttpUtility.ParseQueryString(builder.Query);

            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    // The indexer replaces an existing key, so a later pair wins over an earlier
                    // one and over the URL's own value: "?a=1" plus ("a","2") gives "a=2".
                    nameValueCollection[parameter.Item1] = parameter.Item2;
                }
            }

            // The collection returned by ParseQueryString renders itself as an encoded query
            // string, so the values are escaped here.
            builder.Query = nameValueCollection.ToString();

            return builder.ToString();
        }

        public static string BuildUri(string host, int port, bool useSsl, string action, IEnumerable<(string, string)> parameters)
        {
            var uriBuilder = new UriBuilder(useSsl ? "https" : "http", host, port, action);

            return AddParameters(uriBuilder.ToString(), parameters);
        }

        //The only content headers allowed by RFC 2616
        private static readonly HashSet<string> KnownContentHeaders = new HashSet<string>
        {
            "Allow",
            "Content-Disposition",
            "Content-Encoding",
            "Content-Language",
            "Content-Length",
            "Content-Location",
            "Content-MD5",
            "Content-Range",
            "Content-Type",
            "Expires",
            "Last-Modified"
        };

        public static bool IsContentHeader(string headerName)
        {
            // The set uses the default ordinal comparer, so the check is case-sensitive:
            // "content-type" returns false.
            return KnownContentHeaders.Contains(headerName);
        }
    }
}
