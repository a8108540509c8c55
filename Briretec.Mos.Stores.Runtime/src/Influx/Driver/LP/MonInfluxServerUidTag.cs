namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    /// <summary>
    /// The tag of the uid of the server that wrote the point.
    /// </summary>
    public sealed class MonInfluxServerUidTag : MonInfluxLpTag
    {
        public const string SERVER_UID_TAG = "srvuid";

        public MonInfluxServerUidTag(string serverUid) : base(SERVER_UID_TAG, serverUid)
        {
        }
    }
}
