using System.Text;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver
{
    /// <summary>
    /// The reply of an InfluxDB query: the JSON body.
    /// </summary>
    public sealed class MonInfluxResponse
    {
        public MonInfluxResponse(StringBuilder content)
        {
            Content = content;
        }

        public StringBuilder Content { get; }
    }
}
