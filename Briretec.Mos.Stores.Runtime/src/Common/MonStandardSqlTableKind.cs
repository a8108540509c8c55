namespace Briretec.Mos.Stores.Runtime.Common
{
    /// <summary>
    /// Suffixes of the two tables of a standard SQL store, appended to the table prefix.
    /// </summary>
    public static class MonStandardSqlTableKind
    {
        /// <summary>
        /// The table of the series' tag sets and identifiers.
        /// </summary>
        public const string METADATA = "_metadata";

        /// <summary>
        /// The table of the samples.
        /// </summary>
        public const string DATA = "_data";
    }
}
