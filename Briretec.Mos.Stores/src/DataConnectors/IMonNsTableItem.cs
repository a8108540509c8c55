using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A namespace prefix of a REST requester, for the XPath addresses of its values.
    /// </summary>
    public interface IMonNsTableItem : IMonCommonNsTableItem, IMonUniqueObject<MonUidId>, IMonTrackingObject, IMonSummaryTrackingObject, IMonIndexInfoProvider, IMonDevicePart
    {
    }
}
