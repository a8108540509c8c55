namespace Briretec.Mos.Devices.Snmp
{
    /// <summary>
    /// The element name of the SNMP trap device in the XML form of the configuration.
    /// </summary>
    public static class PropertyNames
    {
        public const string TrapDeviceElementName = "SnmpTrapDevice";
    }
}
