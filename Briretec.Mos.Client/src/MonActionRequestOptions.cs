/*
 * Immutable bundle of what one action request needs: action name, connection data, client version,
 * sockets handler and an optional request, all set at construction and read-only afterwards.
 */
using System.Net.Http;
using Briretec.Mos.Core.Interaction;

namespace Briretec.Mos.Client
{
    public class MonActionRequestOptions
    {
        /// <summary>
        /// No argument is checked here, so any value may be stored as null.
        /// </summary>
        public MonActionRequestOptions(string actionName, MonConnectionData connectionData, System.Version clientVersion, SocketsHttpHandler socketsHandler, MonActionRequest request)
        {
            ActionName = actionName;
            ConnectionData = connectionData;
            ClientVersion = clientVersion;
            SocketsHandler = socketsHandler;
            Request = request;
        }

        /// <summary>
        /// Form for actions sent without a request object; Request stays null.
        /// </summary>
        public MonActionRequestOptions(string actionName, MonConnectionData connectionData, System.Version clientVersion, SocketsHttpHandler socketsHandler)
            : this(actionName, connectionData, clientVersion, socketsHandler, null)
        {
        }

        public string ActionName { get; }
        public MonConnectionData ConnectionData { get; }
        public System.Version ClientVersion { get; }
        public SocketsHttpHandler SocketsHandler { get; }
        public MonActionRequest Request { get; }
    }
}
