/*
 * Runs the OPC UA server for a runtime owner and builds on ReverseConnectServer. When the server
 * starts it subscribes to session manager events: username logins are checked against enabled
 * runtime users, and session creation and closing move the owner's session counter. It
 * unsubscribes when the server stops. It also creates the single data access node manager from the
 * owner's runtime context. It builds server properties from branding and the assembly version.
 * Browse path elements that have no reference type are rewritten to follow hierarchical
 * references.
 */
using System;
using System.Globalization;
using System.Reflection;
using Briretec.Common.Utils;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Security.Runtime;
using Opc.Ua;
using Opc.Ua.Server;

namespace Briretec.Mos.Core.Runtime.OpcUa.System
{
    public class MonOpcUaServer : ReverseConnectServer
    {
        /// <summary>
        /// Locale given to the translation info of the access-denied errors.
        /// </summary>
        private const string LOCALE = "en-US";

        /// <summary>
        /// Set in OnServerStarted and cleared in OnServerStopping, so the event handlers are
        /// removed from the same session manager they were added to.
        /// </summary>
        private IServerInternal _serverInternal;
        /// <summary>
        /// Supplies the runtime context for the node manager and user lookup, and the session
        /// counters.
        /// </summary>
        private readonly MonRuntimeOpcUaManager _owner;

        private MonOpcUaNodeManager _dataAccessNodeManager;

        public MonOpcUaServer(MonRuntimeOpcUaManager owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Each path element whose ReferenceTypeId is the null NodeId is changed in place to
        /// HierarchicalReferences with subtypes before the base call. An element whose
        /// ReferenceTypeId is null itself is left as it is, because the ?? false skips it. So the
        /// client's browse paths are mutated before the base call sees them.
        /// </summary>
        public override ResponseHeader TranslateBrowsePathsToNodeIds(
            RequestHeader requestHeader,
            BrowsePathCollection browsePaths,
            out BrowsePathResultCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            if (browsePaths != null)
            {
                foreach (BrowsePath browsePath in browsePaths)
                {
                    if (browsePath?.RelativePath?.Elements != null)
                    {
                        foreach (RelativePathElement element in browsePath.RelativePath.Elements)
                        {
                            if (element.ReferenceTypeId?.IsNullNodeId ?? false)
                            {
                                element.ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences;
                                element.IncludeSubtypes = true;
                            }
                        }
                    }
                }
            }

            return base.TranslateBrowsePathsToNodeIds(requestHeader, browsePaths, out results, out diagnosticInfos);
        }

        /// <summary>
        /// Builds a BadUserAccessDenied exception in the server namespace, with a localized message
        /// that contains the user name; callers pass an empty string when no name is known.
        /// </summary>
        private ServiceResultException GetBadCredentialsError([NotNull] string userName)
        {
            var errorInfo = new TranslationInfo(
                Resources.Text_MonOpcUaServer_UnknownUserOrIncorrectPassword,
                LOCALE,
                string.Format(Resources.Error_UnknownUsernameOrIncorrectPassword, userName)
                );

            return new ServiceResultException(new ServiceResult(
                StatusCodes.BadUserAccessDenied,
                Resources.Text_MonOpcUaServer_UnknownUserOrIncorrectPassword,
                MonOpcUaNodeManager.SERVER_NAMESPACE,
                new LocalizedText(errorInfo))
            );
        }

        /// <summary>
        /// Same status and namespace as GetBadCredentialsError, with only the message text
        /// differing.
        /// </summary>
        private ServiceResultException GetAccessDeniedError([NotNull] string userName)
        {
            var errorInfo = new TranslationInfo(
                Resources.Text_MonOpcUaServer_UserAccessDenied,
                LOCALE,
                string.Format(Resources.Error_AccessDeniedForUser, userName)
                );

            return new ServiceResultException(new ServiceResult(
                StatusCodes.BadUserAccessDenied,
                Resources.Text_MonOpcUaServer_UserAccessDenied,
                MonOpcUaNodeManager.SERVER_NAMESPACE,
                new LocalizedText(errorInfo))
            );
        }

        /// <summary>
        /// The base start runs first, and then the handlers are attached, only when a server
        /// instance was supplied.
        /// </summary>
        protected override void OnServerStarted(IServerInternal server)
        {
            base.OnServerStarted(server);

            _serverInternal = server;

            if (_serverInternal != null)
            {
                _serverInternal.SessionManager.ImpersonateUser += SessionManager_ImpersonateUser;
                _serverInternal.SessionManager.SessionCreated += SessionManagerOnSessionCreated;
                _serverInternal.SessionManager.SessionClosing += SessionManagerOnSessionClosing;
            }
        }

        /// <summary>
        /// Detaching the handlers and nulling the field means a repeated stop call skips the
        /// unsubscribe block.
        /// </summary>
        protected override void OnServerStopping()
        {
            base.OnServerStopping();

            if (_serverInternal != null)
            {
                _serverInternal.SessionManager.ImpersonateUser -= SessionManager_ImpersonateUser;
                _serverInternal.SessionManager.SessionCreated -= SessionManagerOnSessionCreated;
                _serverInternal.SessionManager.SessionClosing -= SessionManagerOnSessionClosing;

                _serverInternal = null;
            }
        }

        /// <summary>
        /// Any exception raised while stopping or unsubscribing is discarded.
        /// </summary>
        public void OnServerStoppingWorkaround()
        {
            try
            {
                this.OnServerStopping();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The node manager is kept in a field so DataAccessNodeManager can return it; it is the
        /// only extra manager handed to MasterNodeManager.
        /// </summary>
        protected override MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            _dataAccessNodeManager = new MonOpcUaNodeManager(_owner.RuntimeContext, server);
            return new MasterNodeManager(server, configuration, null, _dataAccessNodeManager);
        }

        /// <summary>
        /// The build date is the fixed base date plus version.Build days plus version.Revision
        /// seconds. For example, Build 100 and Revision 3600 give the base date plus 100 days and
        /// one hour. Any exception falls back to the base properties.
        /// </summary>
        protected override ServerProperties LoadServerProperties()
        {
            try
            {
                Version version = Assembly.GetExecutingAssembly().GetName().Version;

                ServerProperties properties = new ServerProperties
                {
                    ManufacturerName = MonBranding.Current.Company,
                    ProductName = MonBranding.Current.ProductName,
                    ProductUri = MonBranding.Current.ProductUri,
                    SoftwareVersion = version.ToString(2),
                    BuildNumber = version.Build.ToString(CultureInfo.InvariantCulture),
                };

                DateTime buildDate = new DateTime(2010, 1, 1);
                buildDate = buildDate.AddDays(version.Build);
                properties.BuildDate = buildDate.AddSeconds(version.Revision);

                return properties;
            }
            catch
            {
                return base.LoadServerProperties();
            }
        }

        /// <summary>
        /// Only UserName token policies with an identity are checked; other tokens pass through
        /// this handler unchecked. An identity of the wrong type, or a user name rejected by
        /// MonTextId, throws with an empty name. A missing user, a disabled user or a wrong
        /// password all throw the same error, which carries the parsed name.
        /// </summary>
        private void SessionManager_ImpersonateUser(Session session, ImpersonateEventArgs args)
        {
            // Identify the requested user.
            if (args.NewIdentity != null && args.UserTokenPolicy.TokenType == UserTokenType.UserName)
            {
                if (!(args.NewIdentity is UserNameIdentityToken userToken))
                    throw GetBadCredentialsError(string.Empty);

                MonTextId userTextId;

                try
                {
                    userTextId = new MonTextId(userToken.UserName);
                }
                catch (ArgumentException)
                {
                    throw GetBadCredentialsError(string.Empty);
                }

                // Identify the user
                _owner.RuntimeContext.TryFindObject(MonPathUtils.GetUserWeakPath(userTextId.Text), out MonRuntimeUser user);

                // Confirm that the user identity can be used to access the server.
                if (user == null || !user.IsEnabled || !user.IsValidPassword(userToken.DecryptedPassword))
                    throw GetBadCredentialsError(userTextId.Text);
            }
        }

        /// <summary>
        /// Every created session raises the owner's count by one, paired with the decrease on
        /// closing.
        /// </summary>
        private void SessionManagerOnSessionCreated(Session session, SessionEventReason reason)
        {
            _owner.IncreaseSessions();
        }

        /// <summary>
        /// Every closing session lowers the owner's count by one.
        /// </summary>
        private void SessionManagerOnSessionClosing(Session session, SessionEventReason reason)
        {
            _owner.DecreaseSessions();
        }

        /// <summary>
        /// Stays null until the base server calls CreateMasterNodeManager.
        /// </summary>
        public MonOpcUaNodeManager DataAccessNodeManager => _dataAccessNodeManager;
    }
}
