namespace Briretec.Mos.Devices.Snmp
{
    /// <summary>
    /// The element names of the SNMP trap address and its settings in the XML form of the
    /// configuration.
    /// </summary>
    public static class XmlPropertyNames
    {
        public const string TrapElementName = "SnmpTrapAddress";
        public const string TrapVersionName = nameof(Addresses.IMonCommonSnmpTrapDataAddress.Version);
        public const string TrapVariableIndexName = nameof(Addresses.IMonCommonSnmpTrapDataAddress.VariableIndex);
    }
}
