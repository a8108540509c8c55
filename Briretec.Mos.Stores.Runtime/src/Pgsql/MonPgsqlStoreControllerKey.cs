namespace Briretec.Mos.Stores.Runtime.Pgsql
{
    using Briretec.Mos.Core.Stores.Runtime;

    /// <summary>
    /// The key of a PostgreSQL store controller: the tag_set_id of its series' metadata row.
    /// </summary>
    public class MonPgsqlStoreControllerKey : MonTSSControllerKey
    {
        public MonPgsqlStoreControllerKey(int id) : base()
        {
            Id = id;
        }

        /// <summary>
        /// Only the constructor assigns the id, so it stays fixed.
        /// </summary>
        public int Id { get; private set; }
    }
}
