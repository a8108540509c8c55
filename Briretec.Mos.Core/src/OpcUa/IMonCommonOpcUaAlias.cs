namespace Briretec.Mos.Core.OpcUa
{
    /// <summary>
    /// An alias for OPC UA NodeIds
    /// </summary>
    public interface IMonCommonOpcUaAlias
    {
        /// <summary>
        /// The namespace index of the NodeId
        /// </summary>
        int NamespaceIndex { get; set; }

        /// <summary>
        /// The pattern string
        /// </summary>
        string Pattern { get; set; }

        /// <summary>
        /// The replacement string
        /// </summary>
        string Replacement { get; set; }

        /// <summary>
        /// The alias type
        /// </summary>
        MonOpcUaAliasType Type { get; set; }
    }
}
