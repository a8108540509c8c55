namespace Briretec.Mos.Core.OpcUa
{
    /// <summary>
    /// Specify whether alias should always be searched or used only if original NodeIds are not present in the address space.
    /// </summary>
    public enum MonOpcUaAliasMode : long
    {
        /// <summary>
        /// Execute alias if node with original node id does not exist 
        /// </summary>
        IfNodeIdDoesntExist,

        /// <summary>
        /// Always execute alias and the node that was found first is used
        /// </summary>
        Always,

        /// <summary>
        /// Aliases are not used
        /// </summary>
        Off,

        Legacy = IfNodeIdDoesntExist,
        Multilevel = Always
    }
}
