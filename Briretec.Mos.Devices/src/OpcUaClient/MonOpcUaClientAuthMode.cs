/*
 * Authentication choices with explicit values: Anonymous 0 and Username 1.
 */
using Briretec.Mos.Core.TypeConverters;

using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Devices.OpcUaClient
{
    public enum MonOpcUaClientAuthMode : long
    {
        Anonymous = 0,

        Username = 1
    }
}
