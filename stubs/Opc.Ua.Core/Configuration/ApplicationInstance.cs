// Plain in-process stand-in for the OPC UA stack: an application that starts a server with its
// configuration.
using System;
using System.Threading.Tasks;

namespace Opc.Ua.Configuration
{
    public class ApplicationInstance
    {
        public ApplicationConfiguration ApplicationConfiguration { get; set; }

        /// <summary>The server started by Start.</summary>
        public ServerBase Server { get; private set; }

        /// <summary>
        /// Starts the server with the application configuration on the calling thread (as the
        /// stack's own Start runs until its first wait); a failure faults the returned task.
        /// </summary>
        public Task Start(ServerBase server)
        {
            if (server == null)
            {
                throw new ArgumentNullException(nameof(server));
            }

            try
            {
                server.Start(ApplicationConfiguration);
                Server = server;
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }
}
