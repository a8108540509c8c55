/*
 * Builds a standalone context whose object tree comes either from a caller-supplied deserializer
 * or from a built-in default configuration. Both factories check the id, create the context, build
 * a tree against that context and then pass it to FillManagers. All of this runs with the global
 * MonMosUtils.IsDefaultDataFileMode flag set to true, and a finally block clears the flag even
 * when building throws. The commit handler given to the change tracker has an empty body. One Guid
 * serves as both the context id and the server id, and it also seeds the default admin objects and
 * security policies.
 */
using System;
using System.Linq;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.ServerManagement;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Server.Data
{
    public class MonPrototypingContext : MonContext
    {
        /// <summary>
        /// Returned by both GetUid and GetServerUid; it is never Guid.Empty because the constructor
        /// rejects that value.
        /// </summary>
        private readonly Guid _uuid;
        private readonly MonChangeTracker _changeTracker;

        /// <summary>
        /// Private, so instances are created only by CreateFrom and CreateDefault, which set the
        /// default-data-file flag around construction.
        /// </summary>
        private MonPrototypingContext(Guid uuid)
         : base()
        {
            if (uuid == Guid.Empty)
            {
                throw new ArgumentException(nameof(uuid));
            }

            _uuid = uuid;
            // The tracker's commit handler is DoNothing, and its three remaining arguments are
            // passed as null.
            _changeTracker = new MonChangeTracker(
                this,
                DoNothing,
                null,
                null,
                null);
        }

        public override MonChangeTracker ChangeTracker => _changeTracker;

        public override Guid GetUid() => _uuid;

        public override Guid GetServerUid() => _uuid;

        private static MonServerManagerInfo CreateDefaultServerManager(
            Guid uuid)
        {
            // Only Web API access is set, to Allow; every other setting keeps the initial value of
            // MonServerManagerInfo.
            var serverManager = new MonServerManagerInfo()
            {
                WebApiAccess = MonWebApiAccessMode.Allow,
            };

            return serverManager;
        }

        private static MonSecurityManagerInfo CreateDefaultSecurityManager(
            Guid uuid,
            IMonContext context)
        {
            // The chain is built in order: the admin role, then a super-user role bound to that
            // role, then the admin user bound to the super-user role. Each object is attached to
            // the context through SetContext before it is returned.
            var adminRole = MonRole.CreateAdminRole(uuid);
            ((IMonTrackingObjectInternal)adminRole).SetContext(context);

            var adminUserRole = MonUserRole.CreateSuperUserRole(uuid, adminRole);
            ((IMonTrackingObjectInternal)adminUserRole).SetContext(context);

            var admin = MonUser.CreateAdmin(uuid, adminUserRole);
            ((IMonTrackingObjectInternal)admin).SetContext(context);

            // Only the role and the user are listed here; the super-user role is passed into
            // CreateAdmin rather than stored in this info.
            return new MonSecurityManagerInfo()
            {
                Roles = new[] { adminRole },
                Users = new[] { admin },
            };
        }

        private static MonOpcUaManagerInfo CreateDefaultOpcUaManager(
            Guid uuid,
            IMonContext context)
        {
            var securityPolicies = MonOpcUaSecurityPolicy.CreateDefaultPolicies(uuid);
            // Each default policy is attached to the context, like the security objects, before
            // the manager refers to them.
            foreach (var securityPolicy in securityPolicies)
            {
                ((IMonTrackingObjectInternal)securityPolicy).SetContext(context);
            }

            // TCP is enabled on port 43043 with an empty endpoint URL, and anonymous login is
            // allowed. The certificate list is empty and no server certificate is set.
            var opcUaManager = new MonOpcUaManagerInfo()
            {
                IsTcpEnabled = true,
                TcpPort = 43043,
                TcpEndpointUrl = string.Empty,
                ChannelLifetime = 600000,
                AllowAnonymousLogin = true,
                SecurityTokenLifetime = 3600000,
                NoneSecurityPolicy = securityPolicies.First(x => x.ID == MonOpcUaSecurityPolicy.SecurityPolicyNoneId),
                Basic128Rsa15SecurityPolicy = securityPolicies.First(x => x.ID == MonOpcUaSecurityPolicy.SecurityPolicyBasic128Rsa15Id),
                Basic256SecurityPolicy = securityPolicies.First(x => x.ID == MonOpcUaSecurityPolicy.SecurityPolicyBasic256Id),
                Basic256Sha256SecurityPolicy = securityPolicies.First(x => x.ID == MonOpcUaSecurityPolicy.SecurityPolicyBasic256Sha256Id),
                Certificates = Array.Empty<MonX509Certificate>(),
                ServerCertificate = null,
                AutoAddClientCertificate = true,
                ClientCertificateVerificationMode = MonSslVerificationMode.CertificateThumbprint,
                MaxNotificationQueueSize = 100,
                MaxMessageQueueSize = 100,
                MaxNotificationsPerPublish = 65535,
                MinSessionTimeout = 12000,
                MaxSessionTimeout = 1800000,
                MaxSessionCount = 128,
                MaxBrowseContinuationPoints = 10,
                MinSubscriptionLifetime = 10000,
                MaxSubscriptionLifetime = 3600000,
                MinPublishingInterval = 100,
                MaxPublishingInterval = 3600000,
                MinSamplingInterval = 0,
                MaxSubscriptionCount = 100,
                OperationTimeout = 120000,
                MaxStringLength = 65535,
                MaxByteStringLength = 65535,
                MaxArrayLength = 65535,
                MaxMessageSize = 1048576,
                MaxBufferSize = 65535,
                BrowseTagProperties = false,
                BrowseTagGroupProperties = false,
                ServerObjectsAccessMode = MonServerObjectsAccessMode.Read,
                AllowAnonymousServerObjectsAccess = true,
                BrowseTimeSeriesProperties = false,
                BrowseTimeSeriesGroupProperties = false,
                BrowseExpressionProperties = false,
                BrowseExpressionGroupProperties = false,
                Aliases = Array.Empty<MonOpcUaAlias>(),
                AliasMode = MonOpcUaAliasMode.Off,
                AliasMaxExecutionTime = 1000,
                MaxHistoryContinuationPoints = 10,
                MinHistoryProcessingInterval = 0,
                MaxHistoryTimeDomain = 0,
            };

            return opcUaManager;
        }

        private static IMonObjectTreeInfo CreateDefaultTree(
            Guid uuid,
            IMonContext context)
        {
            // Combines the server, security and OPC UA defaults with empty device, tag, script,
            // store and time-series managers. A default context therefore starts with only the
            // admin role and user and the default security policies.
            return new MonObjectTreeInfo(
                CreateDefaultServerManager(uuid),
                CreateDefaultSecurityManager(uuid, context),
                new MonDeviceManagerInfo()
                {
                    Devices = Array.Empty<IMonPrimaryDevice>(),
                    Groups = Array.Empty<MonDeviceGroup>(),
                },
                new MonTagManagerInfo()
                {
                    Groups = Array.Empty<MonTagGroup>(),
                    Tags = Array.Empty<MonTag>(),
                },
                CreateDefaultOpcUaManager(uuid, context),
                new MonScriptManagerInfo()
                {
                    Expressions = Array.Empty<MonExpression>(),
                    Groups = Array.Empty<MonExpressionGroup>(),
                    Modules = Array.Empty<MonModule>(),
                },
                new MonStoreManagerInfo()
                {
                    StoreProviders = Array.Empty<IMonStoreProvider>(),
                },
                new MonTimeSeriesManagerInfo()
                {
                    Groups = Array.Empty<IMonTimeSeriesGroup>(),
                    TimeSeries = Array.Empty<MonTimeSeries>(),
                });
        }

        /// <summary>
        /// Commit callback for the change tracker; the empty body means a commit triggers no
        /// further action from this context.
        /// </summary>
        private void DoNothing(MonCommitChangesParameters @params)
        {
        }

        /// <summary>
        /// Creates the context before calling the deserializer, so deserialized objects can be
        /// bound to it before its managers are filled.
        /// </summary>
        public static IMonContext CreateFrom(
            Guid uuid,
            [NotNull] Func<IMonContext, IMonObjectTreeInfo> deserializeTree)
        {
            // Both argument checks run before the flag is set, so a bad argument leaves the flag
            // untouched.
            if (uuid == Guid.Empty)
            {
                throw new ArgumentException(nameof(uuid));
            }

            if (deserializeTree == null)
            {
                throw new ArgumentNullException(nameof(deserializeTree));
            }

            try
            {
                // The flag is reset in finally to false, not to whatever value it held before this
                // call.
                MonMosUtils.IsDefaultDataFileMode = true;

                var context = new MonPrototypingContext(uuid);
                // Any exception thrown by the deserializer propagates to the caller, after the
                // finally block has cleared the flag.
                var tree = deserializeTree(context);

                // Runs only once the whole tree is built, and the filled context is what the
                // caller receives.
                context.FillManagers(tree);

                return context;
            }
            finally
            {
                MonMosUtils.IsDefaultDataFileMode = false;
            }
        }

        /// <summary>
        /// Follows the same sequence as CreateFrom, but the tree comes from CreateDefaultTree
        /// seeded with the same uuid.
        /// </summary>
        public static IMonContext CreateDefault(Guid uuid)
        {
            if (uuid == Guid.Empty)
            {
                throw new ArgumentException(nameof(uuid));
            }

            try
            {
                MonMosUtils.IsDefaultDataFileMode = true;

                var context = new MonPrototypingContext(uuid);
                // The context is passed in so the SetContext calls inside the default builders
                // bind their objects before FillManagers runs.
                var tree = CreateDefaultTree(uuid, context);

                context.FillManagers(tree);

                return context;
            }
            finally
            {
                MonMosUtils.IsDefaultDataFileMode = false;
            }
        }
    }
}
