using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;

namespace Briretec.Mos.Stores.Connectors
{
    /// <summary>
    /// One tag pair of a database connector address.
    /// </summary>
    public interface IMonDatabaseConnectorTagAddressTuple : IMonCommonDatabaseConnectorTagAddressTuple, IMonUniqueObject<MonUidId>, IMonTrackingObject, IMonSummaryTrackingObject, IMonIndexInfoProvider, IMonDataAddressPart
    {
    }
}
