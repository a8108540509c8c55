using System.Collections.Generic;
using Briretec.Mos.Devices.OpcUaClient.Addresses;

namespace Briretec.Mos.Devices.OpcUaClient
{
    /// <summary>
    /// The addresses of an OPC UA client device grouped by the kind of their node identifier.
    /// </summary>
    public interface IMonCommonOpcUaClientDeviceInternal
    {
        IEnumerable<IMonOpcUaClientNumericDataAddress> OpcUaClientNumericTags { get; }

        IEnumerable<IMonOpcUaClientStringDataAddress> OpcUaClientStringTags { get; }

        IEnumerable<IMonOpcUaClientGuidDataAddress> OpcUaClientGuidTags { get; }

        IEnumerable<IMonOpcUaClientOpaqueDataAddress> OpcUaClientOpaqueTags { get; }
    }
}
