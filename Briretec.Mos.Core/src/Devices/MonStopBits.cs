namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// Serial stop bit count. One5 stands for one and a half stop bits.
    /// </summary>
    public enum MonStopBits : long
    {
        One,
        One5,
        Two,

        /// <summary>
        /// Other names of the same counts.
        /// </summary>
        OneStopBit = One,
        OnePointFive = One5
    }
}
