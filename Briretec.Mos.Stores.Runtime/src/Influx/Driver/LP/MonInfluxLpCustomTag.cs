namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    /// <summary>
    /// A tag with a key of the user's choice, e.g. from a connector address.
    /// </summary>
    public sealed class MonInfluxLpCustomTag : MonInfluxLpTag
    {
        public MonInfluxLpCustomTag(string key, string value) : base(key, value)
        {
        }
    }
}
