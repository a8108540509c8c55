using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// A tracked object that is a part of a device (such as a header shared by the requests of a
    /// channel); its object type is DevicePart.
    /// </summary>
    public interface IMonDevicePart : IMonSummaryTrackingObject
    {
    }
}
