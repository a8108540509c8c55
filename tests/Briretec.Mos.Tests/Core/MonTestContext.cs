using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.DataModel.Composer;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices;
using Briretec.Mos.Stores;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Tests.Core
{
    /// <summary>
    /// A context of the tests, made the way the server's prototyping context is: its uids, a
    /// change tracker whose commit keeps what the server would save, and managers filled from an
    /// object tree (the default one, or one read back from JSON).
    /// </summary>
    internal sealed class MonTestContext : MonContext
    {
        /// <summary>
        /// The composers are shared, and read one data set at a time: the tests that read data
        /// run one after another.
        /// </summary>
        public const string CollectionName = "Core contexts";

        private readonly Guid _uid;
        private readonly Guid _serverUid;

        /// <summary>
        /// As the server and the client do when they start; once for the whole test assembly, as
        /// the binder is set up by one caller at a time.
        /// </summary>
        [ModuleInitializer]
        internal static void InitializeBinder()
        {
            MonJsonTypeBinder.CreateOrNothing(MonDevicesJsonBinderHelper.TypeMapping, MonStoresJsonBinderHelper.TypeMapping);
        }

        private MonTestContext(Guid uid, Guid serverUid)
        {
            _uid = uid;
            _serverUid = serverUid;
            // The server saves the objects its committed transactions changed (MonServer.ThrowOrSaveData).
            ChangeTracker = new MonChangeTracker(this,
                p => Saved = ToSlots(MonJsonDataComposer.Server.DecomposeOnlyWithChanges(this, ChangeTracker.AffectedObjects.Cast<IMonTrackingObject>(), null)),
                null);
        }

        public override MonChangeTracker ChangeTracker { get; }

        /// <summary>
        /// The objects the last commit saved, by stamp.
        /// </summary>
        public Dictionary<MonObjectStamp, JObject> Saved { get; private set; }

        public override Guid GetUid() => _uid;

        public override Guid GetServerUid() => _serverUid;

        /// <summary>
        /// Calls a method open to callers on an object of a context as a recorded transaction of
        /// that context, as a client records one.
        /// </summary>
        public static void Call(IMonSummaryTrackingObject target, string method, params object[] arguments)
        {
            // The method may be a private one of a base class, which only that class's own methods hold.
            MethodInfo info = null;
            for (var type = target.GetType(); info == null; type = type.BaseType)
                info = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .SingleOrDefault(m => m.Name == method && m.GetParameters().Length == arguments.Length && m.GetCustomAttribute<MonCallerAccessAttribute>() != null
                        && m.GetParameters().Zip(arguments, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(x => x));
            var callerInfo = new MonMethodCallerInfo(MonMethodSignature.Generate(info), arguments, method);
            MonMosUtils.ExecuteTransaction(target.Context, new MonTransactionDescriptor(target, callerInfo), null);
        }

        /// <summary>
        /// Sets a property of an object of a context as a recorded transaction of that context, as
        /// a client records one.
        /// </summary>
        public static void Set(IMonSummaryTrackingObject target, string property, object value)
        {
            MonMosUtils.ExecuteTransaction(target.Context, new MonTransactionDescriptor(target, new MonPropertyCallerInfo(property, value, property)), null);
        }

        public static Dictionary<MonObjectStamp, JObject> ToSlots(MonDecompositionResult<IMonTrackingObject, Stream> decomposed)
        {
            return decomposed.Objects.ToDictionary(x => x.Subject.Stamp, x =>
            {
                x.Serialized.Position = 0;
                return JObject.Parse(new StreamReader(x.Serialized).ReadToEnd());
            });
        }

        public static MonTestContext CreateDefault(Guid uid) => CreateFrom(uid, uid, context => CreateDefaultTree(uid, context, new MonOpcUaManagerInfo()));

        /// <summary>
        /// A context whose managers are read from the slots of a decomposed context.
        /// </summary>
        public static MonTestContext Load(Guid uid, Guid serverUid, Dictionary<MonObjectStamp, JObject> slots)
        {
            var copy = slots.ToDictionary(x => x.Key, x => (JObject)x.Value.DeepClone());
            return CreateFrom(uid, serverUid,
                context => MonJsonDataComposer.Server.Deserialize(context, MonJsonDataComposer.Server.Compose(context, copy)));
        }

        private static MonTestContext CreateFrom(Guid uid, Guid serverUid, Func<IMonContext, IMonObjectTreeInfo> tree)
        {
            var context = new MonTestContext(uid, serverUid);
            context.FillManagers(tree(context));
            return context;
        }

        /// <summary>
        /// The default objects the server starts with (the administrator, its roles, the OPC UA
        /// security policies) in empty managers, with the given OPC UA settings.
        /// </summary>
        internal static IMonObjectTreeInfo CreateDefaultTree(Guid uid, IMonContext context, MonOpcUaManagerInfo opcUa)
        {
            var adminRole = MonRole.CreateAdminRole(uid);
            var adminUserRole = MonUserRole.CreateSuperUserRole(uid, adminRole);
            var admin = MonUser.CreateAdmin(uid, adminUserRole);
            var policies = MonOpcUaSecurityPolicy.CreateDefaultPolicies(uid);
            foreach (var item in new IMonTrackingObjectInternal[] { adminRole, adminUserRole, admin }.Concat(policies))
                item.SetContext(context);
            opcUa.NoneSecurityPolicy = policies[0];
            opcUa.Basic128Rsa15SecurityPolicy = policies[1];
            opcUa.Basic256SecurityPolicy = policies[2];
            opcUa.Basic256Sha256SecurityPolicy = policies[3];
            opcUa.Certificates = Array.Empty<MonX509Certificate>();
            opcUa.Aliases = Array.Empty<MonOpcUaAlias>();

            return new MonObjectTreeInfo(
                new MonServerManagerInfo(),
                new MonSecurityManagerInfo { Roles = new[] { adminRole }, Users = new[] { admin } },
                new MonDeviceManagerInfo { Devices = Array.Empty<IMonPrimaryDevice>(), Groups = Array.Empty<MonDeviceGroup>() },
                new MonTagManagerInfo { Groups = Array.Empty<MonTagGroup>(), Tags = Array.Empty<MonTag>() },
                opcUa,
                new MonScriptManagerInfo { Expressions = Array.Empty<MonExpression>(), Groups = Array.Empty<MonExpressionGroup>(), Modules = Array.Empty<MonModule>() },
                new MonStoreManagerInfo { StoreProviders = Array.Empty<IMonStoreProvider>() },
                new MonTimeSeriesManagerInfo { Groups = Array.Empty<IMonTimeSeriesGroup>(), TimeSeries = Array.Empty<MonTimeSeries>() });
        }
    }
}
