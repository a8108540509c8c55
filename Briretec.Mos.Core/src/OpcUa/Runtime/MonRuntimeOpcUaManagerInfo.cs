/*
 * Reports an OPC UA manager's TCP endpoint and whether it is running. A null endpoint is replaced
 * by a resource text, so TcpEndpoint holds that text instead of null.
 */
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.OpcUa.Runtime
{
    public sealed class MonRuntimeOpcUaManagerInfo : MonRuntimeInfo
    {
        public MonRuntimeOpcUaManagerInfo([CanBeNull] string tcpEndpoint, bool isRunning)
        {
            this.TcpEndpoint = tcpEndpoint ?? Properties.Resources.Error_MonOpcUaRuntimeInfo_None;
            this.IsRunning = isRunning;
        }

        public string TcpEndpoint { get; private set; }
        public bool IsRunning { get; private set; }
    }
}
