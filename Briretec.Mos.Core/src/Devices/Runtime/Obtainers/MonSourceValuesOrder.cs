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

        // The names the device runtimes (Briretec.Mos.Devices.Runtime) use: only Descending is read back in reverse.
        Original = Ascending,

        Vertical = Ascending,

        Optional = Unspecified,

        RoundRobin = Unspecified,

        // The names Briretec.Mos.Stores.Runtime (stores runtime) uses.
        Standard = Ascending,

        Direct = Ascending,

        QueryOrder = Ascending,

        Requested = Ascending,

        Reverse = Descending
    }
}
