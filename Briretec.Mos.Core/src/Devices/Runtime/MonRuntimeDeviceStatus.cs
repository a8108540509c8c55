namespace Briretec.Mos.Core.Devices.Runtime
{
    public enum MonRuntimeDeviceStatus
    {
        /// <summary>
        /// Defines if the device needs to start communication
        /// </summary>
        NeedConnect = 0,

        /// <summary>
        ///  Defines if the device in a read-write cycle.
        /// </summary>
        ReadWrite = 1,

        /// <summary>
        /// Requests that the device's communication be closed.
        /// </summary>
        NeedDisconnect = 2
    }
}
