using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core
{
    /// <summary>
    /// The services that GlobalServices holds for the whole process.
    /// </summary>
    public sealed class MonStaticServices
    {
        /// <summary>
        /// Resolves the time zone names that devices are given.
        /// </summary>
        public MonDateTimeConverter DateTimeConverter { get; } = new MonDateTimeConverter();
    }
}
