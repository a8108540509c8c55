/*
 * Base controller contract that exposes only an unsigned update rate.
 */
namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    public interface IMonDeviceControllerBase
    {
        uint UpdateRate { get; }
    }
}
