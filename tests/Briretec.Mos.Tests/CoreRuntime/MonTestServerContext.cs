using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Tests.Core;

namespace Briretec.Mos.Tests.CoreRuntime
{
    /// <summary>
    /// A server context of the tests: the default object tree (the administrator, the OPC UA
    /// security policies, the OPC UA server listening on its TCP endpoint), a runtime context started
    /// as the server starts it, with the runtimes of Briretec.Mos.Core.Runtime registered, and the log it writes.
    /// </summary>
    internal sealed class MonTestServerContext : MonContext, IMonServerContext, IDisposable
    {
        /// <summary>
        /// One OPC UA server of this process listens on the endpoint at a time.
        /// </summary>
        private static readonly System.Threading.SemaphoreSlim RuntimeSlot = new System.Threading.SemaphoreSlim(1);
        private readonly Guid _uid = Guid.NewGuid();
        private readonly X509Certificate2 _certificate;

        static MonTestServerContext()
        {
            // As the server does when it starts (after the JSON binder, set up for the whole test
            // assembly by MonTestContext): the runtime resolvers of the loaded Briretec assemblies
            // (the runtime parts are loaded by naming one of their types), once for all tests of
            // this process.
            _ = typeof(Briretec.Mos.Core.Runtime.MeldeNorRuntimeInstanceResolver).Assembly;
            _ = typeof(Briretec.Mos.Devices.Runtime.MonRuntimeDeviceInstanceResolver).Assembly;
            _ = typeof(Briretec.Mos.Stores.Runtime.MonRuntimeStoresInstanceResolver).Assembly;
            typeof(MonRuntimeContext).Assembly.GetType("Briretec.Mos.Core.Runtime.MonRuntimeFactory")
                .GetMethod("Initialize", BindingFlags.Public | BindingFlags.Static)
                .Invoke(null, null);
        }

        private MonTestServerContext()
        {
            ChangeTracker = new MonChangeTracker(this, p => { }, null);
            var host = System.Net.Dns.GetHostName();
            var certificate = MonCertificateUtils.CreateSelfSignedCertificate(
                string.Format(MonCertificateUtils.SERVER_CERT_SUBJECT_NAME_FORMAT, host),
                string.Format(MonCertificateUtils.SERVER_CERT_URN_FROMAT, host), new[] { host }, out var key, "SHA256WithRSA", 2048, 12);
            _certificate = MonCertificateUtils.ConvertToPfx(key, certificate, string.Empty);
        }

        public static MonTestServerContext Create()
        {
            var context = new MonTestServerContext();
            context.FillManagers(context.CreateDefaultTree());
            return context;
        }

        /// <summary>
        /// Makes changes to the objects in one transaction and commits them, as the server does
        /// with the changes of a client.
        /// </summary>
        public void Edit(Action edit)
        {
            var callerInfo = new MonMethodCallerInfo(MonMethodSignature.Generate(edit.Method), Array.Empty<object>(), "test");
            ChangeTracker.OpenTransaction(new MonTransactionDescriptor(TagManager, callerInfo), MonTransactionSettings.Default);
            try
            {
                ChangeTracker.CurrentTransaction.OpenScope();
                edit();
                ChangeTracker.CurrentTransaction.CloseScope(false);
            }
            finally
            {
                ChangeTracker.CloseTransaction(new MonTransactionResult(), false);
            }

            ChangeTracker.CommitChanges();
        }

        /// <summary>
        /// Starts the runtime of the committed objects.
        /// </summary>
        public void StartRuntime()
        {
            RuntimeSlot.Wait();
            try
            {
                RuntimeContext = new MonRuntimeContext(this, new MonRuntimeOptions(false, 100000, 100, 0, 0));
                RuntimeContext.Run(this, null);
            }
            catch
            {
                RuntimeContext = null;
                RuntimeSlot.Release();
                throw;
            }
        }

        public MonRuntimeContext RuntimeContext { get; private set; }

        public ConcurrentQueue<string> LogItems { get; } = new ConcurrentQueue<string>();

        public override void Log(object source, string message, MonLogEventType type)
        {
            LogItems.Enqueue(type + ": " + message);
        }

        public override MonChangeTracker ChangeTracker { get; }

        public override Guid GetUid() => _uid;

        public override Guid GetServerUid() => _uid;

        public bool OpenSession(MonRuntimeUser user) => true;

        public void CloseSession()
        {
        }

        public bool IsAuthorized(string username, string password, out MonRuntimeUser user)
        {
            user = null;
            return false;
        }

        public bool IsUniqueStamp(MonObjectStamp stamp) => RuntimeContext == null || !RuntimeContext.TryGetObject<IMonRuntimeObject>(stamp, out _);

        public MonRuntimeUser GetCurrentUser() => null;

        public X509Certificate2 GetOwnCertificate() => _certificate;

        public void RegisterObject(IMonTrackingObject creator) => RuntimeContext?.RegisterObject(creator);

        public string ServerUrl => "https://localhost";

        public bool CompressionEnabled => false;

        public string BacklogPath => System.IO.Path.GetTempPath();

        public IMonDispatcherSettings DispatcherSettings { get; } = new MonTestDispatcherSettings();

        public void Dispose()
        {
            if (RuntimeContext == null) return;

            try
            {
                RuntimeContext.Stop(null);
            }
            finally
            {
                RuntimeContext = null;
                RuntimeSlot.Release();
            }
        }

        /// <summary>
        /// The default objects, with the OPC UA server listening on its TCP endpoint.
        /// </summary>
        private IMonObjectTreeInfo CreateDefaultTree()
        {
            return MonTestContext.CreateDefaultTree(_uid, this, new MonOpcUaManagerInfo
            {
                IsTcpEnabled = true,
                TcpPort = MonOpcUaManager.DEFAULT_TCP_UA_PORT,
                AllowAnonymousLogin = true,
                AllowAnonymousServerObjectsAccess = true,
                MaxSessionCount = 10,
                MinSessionTimeout = 10000,
                MaxSessionTimeout = 3600000,
                OperationTimeout = 10000,
                MaxNotificationQueueSize = 100,
                MaxNotificationsPerPublish = 100,
                MaxMessageQueueSize = 100,
                MaxSubscriptionCount = 10,
                MinPublishingInterval = 50,
                MaxPublishingInterval = 3600000,
                MinSubscriptionLifetime = 10000,
                MaxSubscriptionLifetime = 3600000,
                MaxBrowseContinuationPoints = 10,
                ChannelLifetime = 600000,
                SecurityTokenLifetime = 3600000,
                MaxStringLength = 65535,
                MaxByteStringLength = 65535,
                MaxArrayLength = 65535,
                MaxMessageSize = 4194304,
                MaxBufferSize = 65535,
            });
        }

        private sealed class MonTestDispatcherSettings : IMonDispatcherSettings
        {
            public int ExpensiveTaskLimit => 2;
            public int ExpensiveBatchSize => 1;
            public int ExpensiveQueueSize => 100;
            public int CheapTaskLimit => 2;
            public int CheapBatchSize => 1;
            public int CheapQueueSize => 100;
            public int TimerBatchSize => 1;
            public uint DispatcherInitInterval => 1000;
            public bool RevisePerfSettings => false;
        }
    }
}
