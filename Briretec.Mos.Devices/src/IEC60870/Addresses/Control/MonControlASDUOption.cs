/*
 * Command phase choices with implicit values Execute 0, Select 1 and Deselect 2.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.IEC60870.Addresses.Control
{
    public enum MonControlASDUOption : long
    {
        Execute,

        Select,

        Deselect
    }
}
