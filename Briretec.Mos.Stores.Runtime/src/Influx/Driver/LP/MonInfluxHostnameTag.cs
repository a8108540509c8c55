/*
 * Builds a tag keyed by the hostn constant whose value is this machine's DNS host name, read once
 * per process by the static constructor and shared by every instance.
 */
using System.Net;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    public sealed class MonInfluxHostnameTag: MonInfluxLpTag
    {
        public const string HOSTNAME_TAG = "hostn";

        private static readonly string Host;

        static MonInfluxHostnameTag()
        {
            try
            {
                Host = Dns.GetHostName();

            }
            catch
            {
                Host = "undefined";
            }
        }
        
        public MonInfluxHostnameTag() : base(
            HOSTNAME_TAG, 
            Host
        ) { }
    }
}
