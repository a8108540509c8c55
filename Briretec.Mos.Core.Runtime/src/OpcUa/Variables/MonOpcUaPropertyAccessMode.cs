/*
 * Access modes for an OPC UA property: read-only or custom.
 */
namespace Briretec.Mos.Core.Runtime.OpcUa.Variables
{
    public enum MonOpcUaPropertyAccessMode
    {
        ReadOnly,
        Custom,
    }
}
