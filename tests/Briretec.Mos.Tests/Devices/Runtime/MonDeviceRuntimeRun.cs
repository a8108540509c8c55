using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Tests.CoreRuntime;

namespace Briretec.Mos.Tests.Devices.Runtime
{
    /// <summary>
    /// A server context running one device with its tags, as the server runs them: the device's
    /// runtime (from Briretec.Mos.Devices.Runtime's resolver) connects, polls or listens, and hands the value to the
    /// runtime tags.
    /// </summary>
    internal sealed class MonDeviceRuntimeRun : IDisposable
    {
        private readonly MonTestServerContext _context;
        private readonly MonRuntimeTag[] _tags;

        /// <summary>
        /// One tag (T1, T2...) for each address.
        /// </summary>
        public MonDeviceRuntimeRun(Func<MonTestServerContext, IMonDeviceBase> createDevice, params IMonDataAddressPrototype[] addresses)
        {
            _context = MonTestServerContext.Create();
            var tags = new MonTag[addresses.Length];
            _context.Edit(() =>
            {
                var device = createDevice(_context);
                for (var i = 0; i < addresses.Length; i++)
                {
                    tags[i] = _context.TagManager.CreateTag(new MonTextId("T" + (i + 1)));
                    tags[i].UpdateRate = 200;
                    tags[i].Device = device;
                    tags[i].SetDataAddress(addresses[i]);
                }
            });

            _context.StartRuntime();
            _tags = new MonRuntimeTag[tags.Length];
            for (var i = 0; i < tags.Length; i++)
            {
                if (!_context.RuntimeContext.TryGetObject(tags[i].Stamp, out _tags[i]))
                    throw new InvalidOperationException("The tag has no runtime.");
            }
        }

        public MonRuntimeTag Tag(int index) => _tags[index];

        /// <summary>
        /// The first good value of a tag, or the tag's last state (and the log) when none came in
        /// time.
        /// </summary>
        public object WaitForGoodValue(int index = 0, int timeoutMillis = 20000)
        {
            return WaitFor(index, s => s.Status.IsGood() && s.ActualValue != null, timeoutMillis).ActualValue;
        }

        /// <summary>
        /// The first state of a tag that meets the condition.
        /// </summary>
        public MonFinalValueState WaitFor(int index, Func<MonFinalValueState, bool> condition, int timeoutMillis = 20000)
        {
            var watch = Stopwatch.StartNew();
            MonFinalValueState state = null;
            while (watch.ElapsedMilliseconds < timeoutMillis)
            {
                _tags[index].GetValueState(out state);
                if (state != null && condition(state))
                    return state;
                Thread.Sleep(100);
            }

            throw new TimeoutException($"Not in time: {state?.Status?.Meaning} {state?.ActualValue}; log: {string.Join(" | ", _context.LogItems)}");
        }

        public void Dispose()
        {
            _context.Dispose();
        }

        public static int FreeTcpPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static int FreeUdpPort()
        {
            using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint) socket.LocalEndPoint).Port;
        }

        /// <summary>
        /// Starts a program of this machine for the length of a test; null when it isn't installed.
        /// </summary>
        public static Process StartProgram(string path, params string[] arguments)
        {
            if (!File.Exists(path))
                return null;

            var info = new ProcessStartInfo(path) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            foreach (var argument in arguments)
                info.ArgumentList.Add(argument);
            var process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        public static void Stop(Process process)
        {
            if (process == null || process.HasExited)
                return;
            process.Kill(true);
            process.WaitForExit(5000);
        }
    }
}
