/*
 * Adds no settings of its own; it narrows the origin type to timestamped SQL requesters and passes
 * both constructor forms straight to the SQL requester prototype.
 */
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors
{
    [MonAutoPrototype]
    public abstract class MonTimeStampedSqlPrototype<TOrigin> :
        MonSqlRequesterPrototype<TOrigin>, IMonTimeStampedSqlPrototype
        where TOrigin : IMonTimeStampedSql
    {
        protected MonTimeStampedSqlPrototype(TOrigin original, MonPrototypeSettings settings)
          : base(original, settings)
        {

        }

        protected MonTimeStampedSqlPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
          : base(originalId, childPrototypes, settings)
        {

        }
    }
}
