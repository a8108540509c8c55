// Stand-in InfluxDB 2 server for runs of this project (a small server written for it, no InfluxDB
// code). It is no Flux engine: see HttpServer.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Influx2Server
{
    /// <summary>
    /// Usage: Influx2Server [--port 8086]. It listens on 127.0.0.1; the points live as long as the
    /// program runs, until Ctrl+C ends it.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var port = 8086;
            if (args.Length == 2 && args[0] == "--port")
                port = int.Parse(args[1], CultureInfo.InvariantCulture);
            else if (args.Length != 0)
            {
                Console.Error.WriteLine("Usage: Influx2Server [--port 8086]");
                return 2;
            }

            Console.WriteLine($"InfluxDB 2 stand-in listening on 127.0.0.1:{port}");
            await new HttpServer().RunAsync(port, CancellationToken.None).ConfigureAwait(false);
            return 0;
        }
    }
}
