using System;
using System.Collections.Generic;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Runtime.Common.History;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Gathers the values the stages of a requester's history read find for each item, and builds
    /// the read result: bounds completed, aggregates computed and the values trimmed to the limit.
    /// </summary>
    public sealed class MonReadHistoryResultBuilder
    {
        private readonly MonReadHistoryParameters _params;
        private readonly MonHistorianCapabilities _capabilities;
        private readonly MonLegacyHistoryReadResult _result;

        public MonReadHistoryResultBuilder(MonReadHistoryParameters @params, MonHistorianCapabilities capabilities,
            IEnumerable<MonFixedHistoryItem<IMonColumnarAddressPrototype>> items, bool isRaw)
        {
            _params = @params ?? throw new ArgumentNullException(nameof(@params));
            _capabilities = capabilities ?? MonHistorianCapabilities.Unsupported;
            _result = new MonLegacyHistoryReadResult(false, null);

            // Every item gets its list, so an item without values still has an (empty) result.
            foreach (var item in items)
            {
                _result.GetOrAddHistoryValues(item.OpcIndex, item.ValueConverter, item.OriginType, item.StartFrom, item.Calculator);
            }
        }

        /// <summary>
        /// False once the read was cancelled; values added then are not read any more.
        /// </summary>
        public bool CanBeUsed => !_params.CancellationToken.IsCancellationRequested;

        /// <summary>
        /// Adds a value of the item to the data or to its left or right bound, by stage.
        /// </summary>
        public void AddValue(int opcIndex, DateTime utcTimestamp, object value, MonValueStatus status, MonReadHistoryStage stage)
        {
            if (!_result.Data.TryGetValue(opcIndex, out var values))
            {
                throw new ArgumentOutOfRangeException(nameof(opcIndex));
            }

            values.AddValue(utcTimestamp, value, status, stage);
        }

        public IMonReadHistoryResult GetResult()
        {
            _result.FinalizeData(_params, _capabilities);
            return _result;
        }
    }
}
