using System;

namespace Briretec.Mos.Core.OpcUa
{
    /// <summary>
    /// Defines what security should be used for an OPC UA endpoint
    /// </summary>
    [Flags]
    public enum MonOpcUaSecurityPolicyMode : long
    {
        /// <summary>
        /// All messages are sent in cleartext
        /// </summary>
        None            = 0b0001,
        /// <summary>
        /// All messages are signed to ensure data integrity and data authenticity
        /// </summary>
        Sign            = 0b0010,
        /// <summary>
        /// Messages are signed and encrypted to ensure data integrity and data authenticity and basic data confidentiality
        /// </summary>
        SignAndEncrypt  = 0b0100,
    }
}
