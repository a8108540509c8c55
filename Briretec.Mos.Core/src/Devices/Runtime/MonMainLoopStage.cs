/*
 * Main-loop stages; default numbering makes Connect 0 and Stop 6.
 */
namespace Briretec.Mos.Core.Devices.Runtime
{
    public enum MonMainLoopStage
    {
        Connect,

        Operate,

        Disconnect,

        Reconnect,

        Idle,

        Cancelled,

        Stop
    }
}
