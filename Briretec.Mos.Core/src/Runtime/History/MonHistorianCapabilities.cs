namespace Briretec.Mos.Core.Runtime.History
{
    /// <summary>
    /// What a historian can serve: history reads at all, and the bound values around a range.
    /// </summary>
    public sealed class MonHistorianCapabilities
    {
        public static readonly MonHistorianCapabilities Unsupported = new MonHistorianCapabilities(false, false);

        /// <summary>
        /// Database connectors read history together with its bounds.
        /// </summary>
        public static readonly MonHistorianCapabilities DbConnector = new MonHistorianCapabilities(true, true);

        public MonHistorianCapabilities(bool canReadHistory, bool canReadBounds)
        {
            CanReadHistory = canReadHistory;
            CanReadBounds = canReadBounds;
        }

        public bool CanReadHistory { get; }

        public bool CanReadBounds { get; }
    }
}
