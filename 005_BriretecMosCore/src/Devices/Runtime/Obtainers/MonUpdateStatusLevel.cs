namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    public enum MonUpdateStatusLevel
    {
        /// <summary>
        /// Higher values override more: RespectPolling at 100, IgnorePolling at 500, Anyway at
        /// 1000.
        /// </summary>
        RespectPolling = 100,

        IgnorePolling = 500,

        Anyway = 1000
    }
}
