/*
 * Time series manager view in the object tree, exposing time series groups and time series as
 * separate read-only sequences, plus a slot number.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.TimeSeries;

namespace Briretec.Mos.Core.DataModel
{
    public interface IMonTimeSeriesManagerInfo : IMonObjectTreeManagerInfo, IMonSlotIndexHolder
    {
        IEnumerable<IMonTimeSeriesGroup> Groups { get; }

        IEnumerable<MonTimeSeries> TimeSeries { get; }
    }
}
