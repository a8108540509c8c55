/*
 * A tag contract that joins history, shared tag settings, indexing, path publishing and observing,
 * and time series sourcing, and adds an address prohibition refresh.
 */
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.TimeSeries;

namespace Briretec.Mos.Core.Tags
{
    public interface IMonTag : IMonHistoryObject, IMonCommonTag, IMonIndexInfoProvider,
        IMonPathPublisher, IMonPathObserver, IMonTimeSeriesDataSource
    {
        void RefreshAddressProhibition();
    }
}
