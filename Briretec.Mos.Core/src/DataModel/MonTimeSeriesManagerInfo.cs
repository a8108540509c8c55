/*
 * Exposes time series groups and time series for the object tree. Configure rejects a null
 * context, then stores the time series manager's two sequences exactly as returned, without
 * building new lists.
 */
using System;
using System.Collections.Generic;

using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.TimeSeries;

namespace Briretec.Mos.Core.DataModel
{
    public class MonTimeSeriesManagerInfo : MonObjectTreeManagerInfo, IMonTimeSeriesManagerInfo
    {
        public IEnumerable<IMonTimeSeriesGroup> Groups { get; set; }
        public IEnumerable<MonTimeSeries> TimeSeries { get; set; }

        public override void Configure([NotNull] IMonContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            Groups = context.TimeSeriesManager.Groups;
            TimeSeries = context.TimeSeriesManager.TimeSeries;
        }
    }
}
