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

        Anyway = 1000,

        /// <summary>
        /// A status change that must reach the tags: the same level as Anyway.
        /// </summary>
        Compulsory = Anyway,

        /// <summary>
        /// Above every status change, so an obtainer with this minimal level takes no status
        /// changes at all; its values change only with the values read.
        /// </summary>
        Success = 10000
    }
}
