/*
 * Driver with a read-only unsolicited buffer; the out parameter lets bundles of derived
 * reference-type items convert to base-item ones.
 */
using System.Collections.Generic;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public interface IMonDriverBundle<out T> : IMonDeviceDriver where T : MonScanBufferItem
    {
        IReadOnlyList<T> UnsolicitedBuffer { get; }
    }
}
