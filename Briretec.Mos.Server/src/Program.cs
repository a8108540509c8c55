using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Briretec.Mos.Server
{
    /// <summary>
    /// The start of the server: it runs in the folder of the program, beside its server.ini, until
    /// Ctrl+C or SIGTERM stops it.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            using (var stopRequested = new ManualResetEventSlim())
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stopRequested.Set(); }))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stopRequested.Set(); }))
            using (var server = new MonServer())
            {
                server.Start(AppContext.BaseDirectory);
                stopRequested.Wait();
            }
        }
    }
}
