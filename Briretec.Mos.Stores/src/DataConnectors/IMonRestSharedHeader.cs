using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// An HTTP header that a REST channel sends with the requests of all its requesters.
    /// </summary>
    public interface IMonRestSharedHeader : IMonCommonRestSharedHeader, IMonUniqueObject<MonUidId>, IMonTrackingObject, IMonSummaryTrackingObject, IMonIndexInfoProvider, IMonDevicePart
    {
    }
}
