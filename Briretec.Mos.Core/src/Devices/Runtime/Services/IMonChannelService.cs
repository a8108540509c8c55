/*
 * Channel service returning its current driver; covariant, so derived-driver services convert.
 */
namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonChannelService<out TDriver> : IMonChannelServiceBase
        where TDriver : IMonDeviceDriver
    {
        TDriver CurrentDriver();
    }
}
