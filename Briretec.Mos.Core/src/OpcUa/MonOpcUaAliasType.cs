namespace Briretec.Mos.Core.OpcUa
{
    /// <summary>
    /// An alias type for NodeIds.
    /// </summary>
    public enum MonOpcUaAliasType : long
    {
        /// <summary>
        /// Replace the whole NodeId with the specified pattern string.
        /// </summary>
        Simple,

        /// <summary>
        /// Interpret the pattern and replacement strings as regular expressions to be applied the original NodeId string
        /// </summary>
        Regex,

        Equals = Simple,
        RegEx = Regex
    }
}
