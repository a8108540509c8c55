/*
 * SQL write method: insert, update or upsert, with Insert as the default.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
    public enum MonSqlWriteMethod : long
    {
        Insert,
        Update,
        Upsert
    }
}
