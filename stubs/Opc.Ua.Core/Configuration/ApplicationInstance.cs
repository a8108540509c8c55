// Plain in-process stand-in for the OPC UA stack: an application that starts a server with its
// configuration.
using System;
using System.Threading.Tasks;

namespace Opc.Ua.Configuration
{
    public class ApplicationInstance
    {
        public string ApplicationName { get; set; }

        public ApplicationType ApplicationType { get; set; }

        public ApplicationConfiguration ApplicationConfiguration { get; set; }

        /// <summary>The server started by Start.</summary>
        public ServerBase Server { get; private set; }

        /// <summary>Starts the server with the application configuration; failures fault the task.</summary>
        public Task Start(ServerBase server)
        {
            if (server == null)
            {
                throw new ArgumentNullException(nameof(server));
            }

            return Task.Run(() =>
            {
                server.Start(ApplicationConfiguration);
                Server = server;
            });
        }

        public void Stop()
        {
            Server?.Stop();
            Server = null;
        }
    }
}
