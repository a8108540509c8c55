/*
 * Deadband kinds with explicit values: None 0, Percent 1 and Absolute 2.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.OpcUaClient
{
    public enum MonOpcUaClientDeadbandType : long
    {
        None = 0,

        Percent = 1,

        Absolute = 2
    }
}
