/*
 * Address kinds numbered explicitly Numeric 0, String 1, Guid 2 and Opaque 3, one per address
 * contract.
 */
using Briretec.Mos.Core.TypeConverters;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    public enum MonOpcUaClientDataAddressSortOrder : long
    {
        Numeric = 0,

        String = 1,

        Guid = 2,

        Opaque = 3
    }
}
