namespace Briretec.Mos.Core.OpcUa
{
    /// <summary>
    /// Defines how read/write server system object (System configuration, Access Rights, Devices, Tags, 
    /// Domain and License objects) are handled
    /// </summary>
    public enum MonServerObjectsAccessMode : long
    {
        /// <summary>
        /// The MOS server will response with a 'Bad_NotWritable' or 'Bad_AccessDenied' on all data get/set; 
        /// 'Xml' Property also returns Bad_AccessDenied;
        /// In case browsing is needed to be enabled, add to System configuration and Backup/Restore objects a 
        /// security level greater than zero.
        /// </summary>
        NotAllowed,

        /// <summary>
        /// The MOS server will response 'Bad_NotWritable' or 'Bad_AccessDenied' on all data set;
        /// 'Xml' Property also returns Bad_AccessDenied
        /// </summary>
        ReadOnly,

        /// <summary>
        /// Perform the operations on the server objects transparently.
        /// </summary>
        ReadWrite,

        None = NotAllowed,
        Read = ReadOnly
    }
}
