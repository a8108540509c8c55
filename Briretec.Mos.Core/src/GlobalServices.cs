namespace Briretec.Mos.Core
{
    /// <summary>
    /// Services of the process that are reached without a context.
    /// </summary>
    public static class GlobalServices
    {
        /// <summary>
        /// The services that are the same for every context.
        /// </summary>
        public static MonStaticServices StaticServices { get; } = new MonStaticServices();
    }
}
