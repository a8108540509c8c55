using System.ComponentModel;
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.TypeConverters;

namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// The description type converter shows the display names below in place of the raw member
    /// names.
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum MonNetworkTransportType : long
    {
        [MonDisplayName(Name = "TCP/IP")]
        Tcp,

        [MonDisplayName(Name = "UDP")]
        Udp,

        [MonDisplayName(Name = "RTU over TCP/IP")]
        RtuOverTcp,

        /// <summary>
        /// A serial line carried over Ethernet by a gateway; a Modbus server cannot serve it.
        /// </summary>
        SerialOverEthernet,

        /// <summary>
        /// Other names of the same transports.
        /// </summary>
        TCP = Tcp,
        UDP = Udp,
        Serial = RtuOverTcp,
        TcpWithRtu = RtuOverTcp
    }
}
