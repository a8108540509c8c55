/*
 * Immutable record that pairs an OPC UA client address with a modify mode and its obtainer address
 * info; all three are set once in the constructor.
 */
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

using Briretec.Mos.Devices.OpcUaClient.Addresses;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Controllers
{
    public class MonOpcUaModifiedItem
    {
        public MonOpcUaModifiedItem(IMonOpcUaClientDataAddressPrototype address,
            MonOpcUaModifyMode mode, MonObtainerAddressInfo info)
        {
            Address = address;
            Mode = mode;
            Info = info;
        }

        public IMonOpcUaClientDataAddressPrototype Address { get; }

        public MonOpcUaModifyMode Mode { get; }

        public MonObtainerAddressInfo Info { get; }
    }
}
