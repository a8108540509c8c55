/*
 * Describes a time-series group as a prototype that is either taken from an existing group or
 * restored from JSON as an original id, child prototypes and settings. It rebuilds the group by
 * asking the owning group to create it internally under the new id.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.TimeSeries
{
    /// <summary>
    /// Object describing <see cref="MonTimeSeriesGroup" />.
    /// </summary>
    public sealed class MonTimeSeriesGroupPrototype :
        MonObjectPrototype<IMonTimeSeriesGroup, MonTimeSeriesGroup, MonTextId>
    {
        internal
        MonTimeSeriesGroupPrototype(MonTimeSeriesGroup original, MonPrototypeSettings settings) : base(original, settings)
        {
        }

        /// <summary>
        /// Json.NET uses this private constructor when deserializing, matching its parameters to
        /// JSON properties by name.
        /// </summary>
        [JsonConstructor]
        private
        MonTimeSeriesGroupPrototype(MonTextId originalId,
                               IMonObjectPrototype[] childPrototypes,
                               MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        protected override MonTimeSeriesGroup CreateObject(IMonTimeSeriesGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            // The owner must implement IMonTimeSeriesGroupInternal, or the cast throws.
            return((IMonTimeSeriesGroupInternal)owner).CreateGroupInternal(newId, options);
        }
    }
}
