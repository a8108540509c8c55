using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.OpcUa.Runtime
{
    /// <summary>
    /// Represents an OpcUaManager object
    /// </summary>
    public interface IMonRuntimeOpcUaManager : IMonRuntimeObject, IMonRuntimeHierarchy
    {
        /// <summary>
        /// A network address which is used for UATCP communication by clients
        /// </summary>
        string UaTcpEndpointUrl { get; }

        /// <summary>
        /// Displays the running state of the MOS server
        /// </summary>
        bool UaTcpIsRunning { get; }

        /// <summary>
        /// A maximum execution time in milliseconds of every microservice.
        /// <para>Gets zero if microservices are not enabled in configuration</para> 
        /// </summary>
        int AliasMaxExecutionTime { get; }

        /// <summary>
        /// An actual number of connected sessions 
        /// </summary>
        int ActualSessionCount { get; }

        /// <summary>
        /// A minimal period of checking analog values for changes.
        /// </summary>
        long MinHistoryProcessingInterval { get; }

        /// <summary>
        /// The maximum time interval for which values of History-enabled tags are available
        /// </summary>
        long MaxHistoryTimeDomain { get; }

        /// <summary>
        /// An alias mode associated with OPC UA manager
        /// </summary>
        MonOpcUaAliasMode AliasMode { get; }
    }
}
