// Stand-in IEC 60870-5-104 controlled station for runs of this project (a small device written for
// it, no vendor code), built on the lib60870 stand-in.
using System;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104;

namespace Iec104Station
{
    /// <summary>
    /// Usage: Iec104Station [--address 127.0.0.1] [--port 2404] [--ca 1] [--ioa-size 3] [--ca-size 2]
    /// [--cot-size 2] [--period 2000]. --period is the interval of spontaneous changes in ms (0: none).
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var address = IPAddress.Loopback;
            var port = 2404;
            var commonAddress = 1;
            var period = 2000;
            var parameters = new ApplicationLayerParameters();

            for (var i = 0; i < args.Length; i++)
            {
                var value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--address": address = IPAddress.Parse(value); break;
                    case "--port": port = Int(value); break;
                    case "--ca": commonAddress = Int(value); break;
                    case "--ioa-size": parameters.SizeOfIOA = Int(value); break;
                    case "--ca-size": parameters.SizeOfCA = Int(value); break;
                    case "--cot-size": parameters.SizeOfCOT = Int(value); break;
                    case "--period": period = Int(value); break;
                    default:
                        Console.Error.WriteLine("Usage: Iec104Station [--address A] [--port 2404] [--ca 1] [--ioa-size 3] [--ca-size 2] [--cot-size 2] [--period 2000]");
                        return 2;
                }

                i++;
            }

            using var stop = new CancellationTokenSource();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Cancel();
            };

            var station = new Station(new StationImage(), commonAddress, parameters, new APCIParameters());
            Console.WriteLine($"IEC 104 station stand-in listening on {address}:{port}, common address {commonAddress}");
            await station.RunAsync(new IPEndPoint(address, port), period, stop.Token).ConfigureAwait(false);
            return 0;
        }

        private static int Int(string value) => int.Parse(value, CultureInfo.InvariantCulture);
    }
}
