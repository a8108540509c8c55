using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Briretec.Common.Utils
{
    public class MonNetworkUtils
    {
        public const string LOCALHOST_NAME = "localhost";

        /// <summary>
        /// Any resolution error gives false, so an unknown host counts as not local.
        /// </summary>
        public static bool IsLocalIpAddress(string host)
        {
            try
            {
                var hostIPs = Dns.GetHostAddresses(host);
                // The host is local when any of its addresses is loopback or equals one of this
                // machine's addresses.
                var localIPs = Dns.GetHostAddresses(Dns.GetHostName());
                foreach (var hostIP in hostIPs)
                {
                    // is localhost ip
                    if (IPAddress.IsLoopback(hostIP))
                        return true;

                    // is local ip
                    foreach (var localIP in localIPs)
                    {
                        if (hostIP.Equals(localIP))
                            return true;
                    }
                }
            }
            catch { }

            return false;
        }

        public static bool IsValidHostName(string host)
        {
            if (String.IsNullOrWhiteSpace(host))
                return false;

            // check for IP Address
            if (!IPAddress.TryParse(host, out _))
            {
                // checking for name
                if (Uri.CheckHostName(host) != UriHostNameType.Dns)
                    return false;
            }

            return true;
        }

        public static bool IsValidEmailAddress(string str)
        {
            var emailRegex = new Regex(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,4}$");
            return emailRegex.IsMatch(str);
        }

        /// <summary>
        /// If <paramref name="ip"/> is Loopback then the function returns the IPv4 localhost
        /// address, otherwise the passed <paramref name="ip"/> converts
        /// into string value and returns.
        /// </summary>
        /// <param name="ip">IP Address</param>
        /// <returns>string value of the <paramref name="ip"/> unless it's the Loopback</returns>
        public static string ToIPv4LoopbackAddress(IPAddress ip)
        {
            if (ip == null)
                throw new ArgumentNullException(nameof(ip));
            if (!IPAddress.IsLoopback(ip))
                return ip.ToString();
            return IPAddress.Loopback.ToString();
        }

        /// <summary>
        /// Gets a value indicating whether host refers to a loopback endpoint/interface.
        /// </summary>
        /// <param name="host">host string representation</param>
        /// <returns>is host a loopback</returns>
        /// <exception cref="ArgumentNullException"><paramref name="host"/> is null</exception>
        public static bool IsLoopbackHost(string host)
        {
            if (host == null)
                throw new ArgumentNullException(nameof(host));

            if (string.Equals(host, LOCALHOST_NAME, StringComparison.OrdinalIgnoreCase))
                return true;

            // Only "localhost" by name; other names that resolve to loopback are not recognised
            // without DNS.
            return IPAddress.TryParse(host, out var address) && IPAddress.IsLoopback(address);
        }

        /// <summary>
        /// Resolves an IPv4 address from its host name.
        /// </summary>
        /// <param name="host">Host name.</param>
        public static async Task<IPAddress> ResolveDnsAsync(string host)
        {
            IPAddress result;
            // Literal addresses of either family are returned as is without a DNS lookup.
            if (IPAddress.TryParse(host, out result))
                return result;

            foreach (var ip in await Dns.GetHostAddressesAsync(host).ConfigureAwait(false))
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    result = ip;
                    break;
                }
            }

            // Null when the name has no IPv4 address; lookup failures throw.
            return result;
        }
    }
}
