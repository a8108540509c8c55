namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    /// <summary>
    /// Order in which a source supplies its values.
    /// </summary>
    public enum MonSourceValuesOrder
    {
        Ascending,

        Descending,

        Unspecified
    }
}
