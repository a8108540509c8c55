/*
 * Turns the channel prototype's header list into a lookup keyed by header name. Each entry holds
 * the header's position, its text, and whether it is a content header. The lookup is rebuilt at
 * the start of a cycle only when the cycle runs with a different prototype object. Each rebuild
 * publishes a new immutable dictionary instance. Readers such as MonRestRequestParameterService
 * detect a change by comparing that reference.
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
    public class MonRestChannelHeadersService : MonCycleService<IMonRestChannelPrototype>
    {
        /// <summary>
        /// Starts empty, so a reader that runs before the first rebuild sees no headers instead of
        /// null.
        /// </summary>
        public ImmutableDictionary<String, (Int32 Index, String Text, Boolean IsContent)> Headers { get; private set; } = ImmutableDictionary<String, (Int32, String, Boolean)>.Empty;

        private IMonRestChannelPrototype _lastPrototype;

        public MonRestChannelHeadersService(IMonRuntimeDevice<IMonRestChannelPrototype> owner)
            : base(owner)
        {
        }

        protected override void BeginCycleCore(IMonRuntimePrimaryDevice channel)
        {
            base.BeginCycleCore(channel);

            // This is a reference comparison, so editing the same prototype object does not
            // trigger a rebuild.
            if (!Object.ReferenceEquals(_lastPrototype, CyclePrototype))
            {
                Dictionary<String, (Int32, String, Boolean)> headers = new Dictionary<String, (Int32, String, Boolean)>();

                foreach ((Int32 index, var current) in MoreEnumerable.Index(CyclePrototype.GetHeaders()))
                {
                    // A repeated name overwrites the earlier entry and takes its later index. For
                    // headers A(0), B(1), A(2), the lookup holds A at index 2 with the third text,
                    // and B at 1.
                    headers[current.Header] = (index, current.Text, MonUriUtils.IsContentHeader(current.Header));
                }

                // A new instance is created even if the content is unchanged, because the
                // reference change is what tells consumers to rebuild.
                Headers = ImmutableDictionary.CreateRange(headers);

                _lastPrototype = CyclePrototype;
            }
        }
    }
}
