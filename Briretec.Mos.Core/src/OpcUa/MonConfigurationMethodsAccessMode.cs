namespace Briretec.Mos.Core.OpcUa
{
    /// <summary>
    /// Defines how read/write methods within OPC UA framework are handled by the MOS
    /// </summary>
    public enum MonConfigurationMethodsAccessMode : long
    {
        /// <summary>
        /// The MOS server will response with a 'Bad_MethodInvalid' on all data change StatusCode in case, 
        /// 'Write' Call method invoked.
        /// </summary>
        NotAllowed,

        /// <summary>
        /// Perform the operations on the configuration methods transparently 
        /// </summary>
        Allowed
    }
}
