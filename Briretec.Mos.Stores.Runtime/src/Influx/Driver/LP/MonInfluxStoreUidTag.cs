namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    /// <summary>
    /// The tag of the uid of the store that wrote the point.
    /// </summary>
    public sealed class MonInfluxStoreUidTag : MonInfluxLpTag
    {
        public const string STORE_UID_TAG = "stuid";

        public MonInfluxStoreUidTag(string storeUid) : base(STORE_UID_TAG, storeUid)
        {
        }
    }
}
