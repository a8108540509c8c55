using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// All possible device actions in enumeration form
    /// <remarks>Not all actions might be available over IMonDevice but only over IMonDeviceInternal (used for business logic layer)</remarks>
    /// </summary>
    public enum MonRuntimeDeviceAction
    {
        /// <summary>
        /// Execute connection action that establishes communication with specific device
        /// </summary>
        Connect,
        /// <summary>
        /// Execute operation dispatch
        /// </summary>
        Operate,
        /// <summary>
        /// Execute connection closing
        /// </summary>
        CloseConnection,
        /// <summary>
        /// Close connection and open immediately
        /// </summary>
        Reconnect,
        /// <summary>
        /// Force device to be stopped
        /// </summary>
        Stop
    }
}
