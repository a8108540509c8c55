using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;

namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A query parameter or HTTP header of a REST requester.
    /// </summary>
    public interface IMonRestParameter : IMonCommonRestParameter, IMonUniqueObject<MonUidId>, IMonTrackingObject, IMonSummaryTrackingObject, IMonIndexInfoProvider, IMonDevicePart
    {
    }
}
