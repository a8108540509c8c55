/*
 * Holds an owner device's sub-devices. Its internal constructor lets only this assembly create
 * one, and all behaviour comes from the base collection.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;

namespace Briretec.Mos.Devices.OpcUaClient {
    public class MonOpcUaClientSubDeviceCollection : MonSubDeviceCollection<IMonDeviceBase, IMonSubDevice> {
        internal MonOpcUaClientSubDeviceCollection( IMonDeviceBase owner, IMonSubDevice[] items ) : base( owner, items ) { }
    }
}
