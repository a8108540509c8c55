// Plain in-process stand-in for the OPC UA stack: the process-wide table of listening endpoints. A
// started server registers its endpoint URLs here, as a network server binds its ports; a client finds
// the server of an URL here instead of connecting over the network. An URL names a server by scheme
// and port on this machine (localhost, loopback, this host's name or addresses).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Opc.Ua
{
    internal static class InProcessEndpointRegistry
    {
        private static readonly Dictionary<string, IInProcessSessionServer> s_servers =
            new Dictionary<string, IInProcessSessionServer>();

        private static readonly object s_lock = new object();

        public static void Register(string endpointUrl, IInProcessSessionServer server)
        {
            var key = GetKey(endpointUrl, true);

            lock (s_lock)
            {
                if (s_servers.TryGetValue(key, out var existing) && !ReferenceEquals(existing, server))
                {
                    throw new ServiceResultException(StatusCodes.BadConfigurationError,
                        "The endpoint " + endpointUrl + " is already in use by another server of this process.");
                }

                s_servers[key] = server;
            }
        }

        public static void Unregister(IInProcessSessionServer server)
        {
            lock (s_lock)
            {
                foreach (var key in s_servers.Where(x => ReferenceEquals(x.Value, server)).Select(x => x.Key).ToList())
                {
                    s_servers.Remove(key);
                }
            }
        }

        /// <summary>The running server listening at the URL, or null.</summary>
        public static IInProcessSessionServer Find(string endpointUrl)
        {
            var key = GetKey(endpointUrl, false);

            if (key == null)
            {
                return null;
            }

            IInProcessSessionServer server;

            lock (s_lock)
            {
                s_servers.TryGetValue(key, out server);
            }

            return server != null && server.IsRunning ? server : null;
        }

        /// <summary>Finds the server of the URL or throws BadNotConnected, as a refused connection does.</summary>
        public static IInProcessSessionServer Connect(string endpointUrl)
        {
            return Find(endpointUrl) ?? throw new ServiceResultException(StatusCodes.BadNotConnected,
                "Could not connect to " + endpointUrl + ": no server listens there.");
        }

        private static string GetKey(string endpointUrl, bool forRegistration)
        {
            if (!Uri.TryCreate(endpointUrl, UriKind.Absolute, out var uri))
            {
                if (forRegistration)
                {
                    throw new ServiceResultException(StatusCodes.BadTcpEndpointUrlInvalid, "Invalid endpoint URL: " + endpointUrl);
                }

                return null;
            }

            if (!forRegistration && !IsThisMachine(uri.Host))
            {
                return null;
            }

            var port = uri.Port;

            if (port < 0)
            {
                port = string.Equals(uri.Scheme, "opc.tcp", StringComparison.OrdinalIgnoreCase) ? 4840 : 0;
            }

            return uri.Scheme.ToLowerInvariant() + "://" + port;
        }

        private static bool IsThisMachine(string host)
        {
            if (string.IsNullOrEmpty(host) || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            var hostName = Dns.GetHostName();

            if (string.Equals(host, hostName, StringComparison.OrdinalIgnoreCase) ||
                host.StartsWith(hostName + ".", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!IPAddress.TryParse(host.Trim('[', ']'), out var address))
            {
                return false;
            }

            if (IPAddress.IsLoopback(address))
            {
                return true;
            }

            try
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .SelectMany(x => x.GetIPProperties().UnicastAddresses)
                    .Any(x => x.Address.Equals(address));
            }
            catch (NetworkInformationException)
            {
                return false;
            }
        }
    }
}
