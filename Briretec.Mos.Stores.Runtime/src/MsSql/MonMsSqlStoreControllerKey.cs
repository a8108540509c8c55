/*
 * A sealed controller key holding one integer identifier, set once in the constructor and
 * read-only to outside code.
 */
using Briretec.Mos.Core.Stores.Runtime;

namespace Briretec.Mos.Stores.Runtime.MsSql
{
    public sealed class MonMsSqlStoreControllerKey : MonTSSControllerKey
    {
        /// <summary>
        /// MonMsSqlStoreControllerKey の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="id">識別子。</param>
        public MonMsSqlStoreControllerKey(int id)
        {
            // Any int is stored as given, including zero or negatives.
            this.Id = id;
        }

        /// <summary>
        /// 識別子を取得します。
        /// </summary>
        /// <value>識別子。</value>
        public int Id { get; private set; }
    }
}
