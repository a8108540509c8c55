namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    /// <summary>
    /// Order in which a source supplies its values.
    /// </summary>
    public enum MonSourceValuesOrder
    {
        Ascending,

        Descending,

        Unspecified,

        // The names the device runtimes (part 007) use: only Descending is read back in reverse.
        Original = Ascending,

        Vertical = Ascending,

        Optional = Unspecified,

        RoundRobin = Unspecified,

        // The names part 011 (stores runtime) uses.
        Standard = Ascending,

        Direct = Ascending,

        QueryOrder = Ascending,

        Requested = Ascending,

        Reverse = Descending
    }
}
