/*
 * Carries an integer id as a MonTSSControllerKey for the MySql store runtime.
 */
namespace Briretec.Mos.Stores.Runtime.MySql
{
    using Briretec.Mos.Core.Stores.Runtime;

    public class MonMySqlStoreControllerKey : MonTSSControllerKey
    {
        public MonMySqlStoreControllerKey(int id) : base()
        {
            Id = id;
        }
        /// <summary>
        /// Only the constructor assigns this in the shown code.
        /// </summary>
        public int Id { get; private set; }
    }
}
