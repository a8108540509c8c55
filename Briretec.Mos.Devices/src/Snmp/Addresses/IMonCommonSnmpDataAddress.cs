/*
 * Adds an SNMP object identifier, as numeric sub-identifiers, to data addresses.
 */
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Devices.Snmp.Addresses
{
    public interface IMonCommonSnmpDataAddress : IMonCommonDataAddress
    {
        uint[] Oid { get; set; }
    }
}
