using System.Net;
using System.Text;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver
{
    /// <summary>
    /// The reply of an InfluxDB query: the status and the JSON body.
    /// </summary>
    public sealed class MonInfluxResponse
    {
        public MonInfluxResponse(HttpStatusCode statusCode, StringBuilder content)
        {
            StatusCode = statusCode;
            Content = content;
        }

        public HttpStatusCode StatusCode { get; }

        public StringBuilder Content { get; }
    }
}
