using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.Pgsql
{
    /// <summary>
    /// Database settings of a PostgreSQL plugin.
    /// </summary>
    public interface IMonCommonPgsqlPlugin : IMonCommonDatabasePlugin
    {
    }
}
