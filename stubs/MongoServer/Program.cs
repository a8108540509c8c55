// Stand-in MongoDB server for runs of this project (a small server written for it, no MongoDB code):
// the wire protocol and the commands the MongoDB store sends, over documents held in memory.
using System;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace MongoServer
{
    /// <summary>
    /// Usage: MongoServer [--port 27017]. It listens on 127.0.0.1; the documents live as long as
    /// the program runs, until Ctrl+C ends it.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var port = 27017;
            if (args.Length == 2 && args[0] == "--port")
                port = int.Parse(args[1], CultureInfo.InvariantCulture);
            else if (args.Length != 0)
            {
                Console.Error.WriteLine("Usage: MongoServer [--port 27017]");
                return 2;
            }

            Console.WriteLine($"MongoDB stand-in listening on 127.0.0.1:{port}");
            await new WireServer(new Commands()).RunAsync(new IPEndPoint(IPAddress.Loopback, port), CancellationToken.None).ConfigureAwait(false);
            return 0;
        }
    }
}
