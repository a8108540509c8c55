using System;
using Briretec.Mos.Tests.Server;

namespace Briretec.Mos.Tests.Client
{
    /// <summary>
    /// Tests whose each test starts a server on a temporary folder and reaches it with the client
    /// library.
    /// </summary>
    public abstract class MonClientServerTests : IDisposable
    {
        private protected readonly MonServerFolder Server = new MonServerFolder();

        protected MonClientServerTests()
        {
            Server.Start();
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
