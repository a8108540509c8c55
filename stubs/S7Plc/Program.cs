// Stand-in S7 PLC for runs of this project (a small device written for it, no vendor code): the
// server side of ISO-on-TCP and S7 read/write var over a memory image.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace S7Plc
{
    /// <summary>
    /// Usage: S7Plc [--port 102] [--address 127.0.0.1] [--db NUMBER:SIZE]... Without --db, DB1 to
    /// DB10 of 8192 bytes each exist. Inputs, outputs and merkers are 8192 bytes each.
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var port = 102;
            var address = IPAddress.Loopback;
            var memory = new PlcMemory(8192);
            var dbGiven = false;

            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[++i], CultureInfo.InvariantCulture);
                        break;
                    case "--address":
                        address = IPAddress.Parse(args[++i]);
                        break;
                    case "--db":
                        var parts = args[++i].Split(':');
                        memory.AddDataBlock(int.Parse(parts[0], CultureInfo.InvariantCulture), int.Parse(parts[1], CultureInfo.InvariantCulture));
                        dbGiven = true;
                        break;
                    default:
                        Console.Error.WriteLine("Usage: S7Plc [--port 102] [--address 127.0.0.1] [--db NUMBER:SIZE]...");
                        return 2;
                }
            }

            if (!dbGiven)
            {
                for (var db = 1; db <= 10; db++)
                    memory.AddDataBlock(db, 8192);
            }

            using var stop = new CancellationTokenSource();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Cancel();
            };

            var server = new S7Server(memory);
            Console.WriteLine($"S7 PLC stand-in listening on {address}:{port}");
            await server.RunAsync(new IPEndPoint(address, port), stop.Token).ConfigureAwait(false);
            return 0;
        }
    }
}
