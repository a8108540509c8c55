/*
 * Builds the ordered header list and query parameter list for one REST requester. Headers merge
 * the channel's header lookup with the requester's own headers. At the start of each cycle, the
 * headers are recomputed when either the channel's Headers reference or this requester's prototype
 * object has changed. Query parameters are recomputed only when the prototype changes. Both lists
 * are replaced as new immutable lists rather than edited in place.
 */
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonRestRequestParameterService : MonCycleService<IMonRestRequesterPrototype>
    {
        /// <summary>
        /// Starts as an empty array, so readers before the first cycle get no headers instead of
        /// null.
        /// </summary>
        public IList<(String Name, String Value, Boolean IsContent)> Headers { get; private set; } = Array.Empty<(String, String, Boolean)>();

        public IList<(String Name, String Value)> QueryParams { get; private set; } = Array.Empty<(String, String)>();

        private IMonRestRequesterPrototype _lastPrototype;
        /// <summary>
        /// Keeps the channel dictionary instance last used, so a rebuild of the channel lookup is
        /// noticed by reference.
        /// </summary>
        private ImmutableDictionary<String, (Int32 Index, String Text, Boolean IsContent)> _lastChannelHeaders;

        public MonRestRequestParameterService(IMonRuntimeDevice<IMonRestRequesterPrototype> owner)
            : base(owner)
        {
        }

        protected override void BeginCycleCore(IMonRuntimePrimaryDevice channel)
        {
            base.BeginCycleCore(channel);

            Boolean shouldFillHeaders = false;
            Boolean shouldFillQuery = false;

            var channelService = channel.GetService<MonRestChannelHeadersService>();

            if (!Object.ReferenceEquals(channelService.Headers, _lastChannelHeaders))
            {
                shouldFillHeaders = true;

                _lastChannelHeaders = channelService.Headers;
            }

            // A new prototype changes requester headers and query parameters alike, so both lists
            // are refilled.
            if (!Object.ReferenceEquals(_lastPrototype, CyclePrototype))
            {
                shouldFillHeaders = true;
                shouldFillQuery = true;

                _lastPrototype = CyclePrototype;
            }

            if (shouldFillHeaders)
            {
                // Zoning is 0 for channel headers and 1 for requester headers. A requester header
                // with the same name overwrites the channel entry and moves it to zone 1. For
                // example, channel {Accept at 0, X at 1} merged with requester [X at 0] gives
                // Accept (0,0) and X (1,0) with the requester's value.
                var headers = new Dictionary<String, (Byte Zoning, Int32 Index, String Text, Boolean IsContent)>();

                foreach (var current in channelService.Headers)
                {
                    var (key, (index, text, isContent)) = (current.Key, current.Value);

                    headers[key] = (0, index, text, isContent);
                }

                foreach ((Int32 index, var current) in MoreEnumerable.Index(CyclePrototype.GetHttpHeaders()))
                {
                    headers[current.Name] = (1, index, current.Value, MonUriUtils.IsContentHeader(current.Name));
                }

                // Sorting by zone, then by index, puts all channel headers before all requester
                // headers, each group in declaration order.
                Headers = headers.OrderBy(x => x.Value.Zoning).ThenBy(x => x.Value.Index).Select(x => (x.Key, x.Value.Text, x.Value.IsContent)).ToImmutableList();
            }

            if (shouldFillQuery)
            {
                var query = new Dictionary<String, (Int32 Index, String Text)>();

                foreach ((Int32 index, var current) in MoreEnumerable.Index(CyclePrototype.GetQueryParams()))
                {
                    // A repeated query name keeps the last value and that value's index. So for
                    // a(0), b(1), a(2), the list is b then a.
                    query[current.Name] = (index, current.Value);
                }

                QueryParams = query.OrderBy(x => x.Value.Index).Select(x => (x.Key, x.Value.Text)).ToImmutableList();
            }
        }
    }
}
