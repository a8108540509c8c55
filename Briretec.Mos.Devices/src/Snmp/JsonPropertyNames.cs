namespace Briretec.Mos.Devices.Snmp
{
    /// <summary>
    /// The keys of the SNMP trap settings in the JSON form of the configuration; they are the
    /// setting names, as the prototypes store them.
    /// </summary>
    public static class JsonPropertyNames
    {
        public const string TrapDeviceElementName = "SnmpTrapDevice";
        public const string TrapAddressElementName = "SnmpTrapAddress";
        public const string HostPropertyName = nameof(IMonCommonSnmpDevice.Host);
        public const string PortPropertyName = nameof(IMonCommonSnmpDevice.Port);
        public const string CommunityPropertyName = nameof(IMonCommonSnmpDevice.Community);
        public const string TrapVersionPropertyName = nameof(Addresses.IMonCommonSnmpTrapDataAddress.Version);
        public const string TrapVariableIndexPropertyName = nameof(Addresses.IMonCommonSnmpTrapDataAddress.VariableIndex);
    }
}
