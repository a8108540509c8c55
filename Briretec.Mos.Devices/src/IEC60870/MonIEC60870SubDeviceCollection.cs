/*
 * Sealed collection of IEC 60870 sub-devices that passes its owner and an optional item array
 * straight to the generic base. Its internal constructor lets only this assembly create one.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Properties;


namespace Briretec.Mos.Devices.IEC60870
{
    public sealed class MonIEC60870SubDeviceCollection : MonSubDeviceCollection<IMonDeviceBase, IMonSubDevice>
    {
        internal MonIEC60870SubDeviceCollection(IMonDeviceBase owner, [CanBeNull] IMonSubDevice[] items)
            : base(owner, items)
        {
        }
    }
}
