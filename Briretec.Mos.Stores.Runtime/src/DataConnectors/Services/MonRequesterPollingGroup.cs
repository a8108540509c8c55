/*
 * Polls a device's addresses through either an SQL table query or a REST request and turns the
 * rows and tokens it reads into a value set per address. The column template and sorted key, field
 * and group arrays are built lazily on the first poll and reused. Attaching or detaching an
 * address clears that template and the query text cached under "da-read" in the requester query
 * service, so the next poll rebuilds both. Each address carries a connector handle that records
 * whether its value is complete during a poll. These handles are reset after every poll and on
 * restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using MoreLinq;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// A polling group that reads its addresses through an SQL or REST requester.
    /// </summary>
    public partial class MonRequesterPollingGroup<TDevice, TAddress> : MonAggregatedCountGroup<MonDbConnectorDriverBase, TDevice, TAddress, MonConnectorAddressKey> 
        where TDevice : IMonAbstractRequesterPrototype
        where TAddress : IMonConnectorAddressPrototype
    {
        /// <summary>
        /// Passed by reference to MonDateTimeUtils.IsTimeToEx so that suppressed read errors are
        /// reported only when that throttle allows, not on every failing poll.
        /// </summary>
        private long _lastErrorTime;
        private MonTemplateColumn[] _sortedKeyColumns;
        private MonTemplateColumn[] _sortedFieldColumns;
        private MonTemplateGroupCollection _sortedDataGroups;
        /// <summary>
        /// A null value means the template is stale; the next PollCoreAsync rebuilds it together
        /// with the three sorted fields above.
        /// </summary>
        private MonTemplateColumnCollection _columnCollection;

        /// <summary>
        /// Creates the polling group.
        /// </summary>
        /// <param name="owner">The device that owns the group</param>
        public MonRequesterPollingGroup(IMonRuntimeDeviceBase owner)
            : base(owner)
        {

        }

        /// <inheritdoc />
        protected override void DisposeCore()
        {
            // Drops the query text cached for this group under "da-read" so the query service does
            // not keep an entry for a disposed group.
            base.DisposeCore();
            this.Owner.GetService<IMonRequesterQueryService>().RemoveEntryFromCache(this, "da-read");
        }

        /// <inheritdoc />
        protected override void InitializeCore(MonAggregatedGroupOptions<TAddress, MonConnectorAddressKey, MonAggregatedCount> options)
        {
            base.InitializeCore(options);

            // Gives every address present at initialization a handle, because PollCoreAsync and
            // IsCompleted cast each handle to MonConnectorAddressHandle.
            foreach (var (address, info) in this.Addresses)
            {
                this.AddAddressUtils(address, info.AddressInfo, info.TagCount);
            }
        }

        /// <inheritdoc />
        protected override void AfterAttachInterceptor(MonObtainerModifyInfo<TAddress> attachInfo)
        {
            base.AfterAttachInterceptor(attachInfo);
            this.AddAddressUtils(attachInfo.Address, attachInfo.Info, 1);
        }

        /// <summary>
        /// Assigns a fresh completion handle to the address and invalidates both the column
        /// template and the cached query, so the next poll includes the new address in its columns
        /// and query text.
        /// </summary>
        private void AddAddressUtils(TAddress address, MonObtainerAddressInfo info, int count)
        {
            info.Handle = new MonConnectorAddressHandle();
            this._columnCollection = null;

            this.Owner.GetService<IMonRequesterQueryService>().RemoveEntryFromCache(this, "da-read");
        }

        /// <inheritdoc />
        protected override void AfterDetachInterceptor(MonObtainerModifyInfo<TAddress> args)
        {
            // A detached address keeps its handle, but the template and cached query must still be
            // rebuilt without it.
            base.AfterDetachInterceptor(args);
            this._columnCollection = null;
            this.Owner.GetService<IMonRequesterQueryService>().RemoveEntryFromCache(this, "da-read");
        }

        /// <inheritdoc />
        public override void Restore(MonRuntimeValueStatus causeOfRestore)
        {
            base.Restore(causeOfRestore);
            // Clears the completion state of every handle so the next poll begins with no address
            // marked complete.
            this.ResetAddressHandles();
        }

        /// <summary>
        /// Yields only addresses whose key implements the columnar interface, with the key cast to
        /// that interface.
        /// </summary>
        private IEnumerable<(IMonColumnarAddressPrototype Address, MonPollingAddressInfo Info)> GetColumnarAddresses()
        {
            return this.Addresses
                .Where(x => x.Key is IMonColumnarAddressPrototype)
                .Select(x => ((IMonColumnarAddressPrototype)x.Key, x.Value));
        }

        /// <summary>
        /// Yields only addresses whose key implements the path interface; PollCoreAsync reads these
        /// token by token instead of by column.
        /// </summary>
        private IEnumerable<(IMonPathDataAddressPrototype Address, MonPollingAddressInfo Info)> GetPathAddresses()
        {
            return this.Addresses
                .Where(x => x.Key is IMonPathDataAddressPrototype)
                .Select(x => ((IMonPathDataAddressPrototype)x.Key, x.Value));
        }

        /// <inheritdoc />
        protected override async Task<MonAddressValueSetCollection> PollCoreAsync(MonPollOptions<TDevice, MonDbConnectorDriverBase> @params)
        {
            var queryService = this.Owner.GetService<IMonRequesterQueryService>();
            var timeZoneService = this.Owner.GetService<IMonTimeZoneService>();
            var addressVs = new MonAddressValueSetKeyedCollection<TAddress>();

            var capabilities = MonConnectorCapabilities.Find(@params.Device.ConnectorType);

            // The template is rebuilt only after attach, detach or initialization has cleared it,
            // so most polls reuse the arrays from an earlier poll.
            if (this._columnCollection == null)
            {
                // Groups the columnar addresses by the key of the address recorded in each info.
                // Addresses without a key share the group returned by GetAddressKeyOrEmpty.
                var g = this.GetColumnarAddresses()
                    .GroupBy(x => ((IMonColumnarAddressPrototype)x.Item2.AddressInfo.Address).GetAddressKeyOrEmpty())
                    .Select(x => (x.Key, x.Select(y => y.Item1)))
                    .ToArray();
                var colCount = MonTemplateColumnCollection.CountColumns(g);

                this._columnCollection = new MonTemplateColumnCollection(@params.Device.TimestampName, @params.Device.StatusName, capabilities, colCount);
                this._sortedKeyColumns = this._columnCollection.Where(x => x.IsKey).ToArray();
                this._sortedFieldColumns = this._columnCollection.Where(x => x.IsField).ToArray();
                // Each grouped address starts with the default value of its data type.
                this._sortedDataGroups = MonTemplateGroupCollection.Create(g, colCount, capabilities, x => x.Item1, x => x.Item2.Select(y => (y, y.DataType.GetDefaultValue())));
            }

            var owner = @params.Device;
            var driver = @params.Driver;
            var channelPrototype = this.Owner.Gcs.ChannelPrototype<IMonAbstractConnectorChannelPrototype>();
            var so = channelPrototype.GetSyntaxOptions();

            MonColumnarQueryOptions queryOptions;

            if (@params.Device is IMonSqlRequesterPrototype sqlRequester)
            {
                // SQL options take the database from the channel and take the limit, schema, table
                // and sort order from the requester device.
                var cp = this.Owner.Gcs.ChannelPrototype<IMonDatabaseChannelPrototype>();

                queryOptions = new MonSqlQueryOptions("da-read", 
                    this._columnCollection,
                    this._sortedKeyColumns,
                    this._sortedFieldColumns,
                    this._sortedDataGroups,
                    sqlRequester.Limit,
                    cp.Database,
                    sqlRequester.Schema,
                    sqlRequester.TableName,
                    sqlRequester.SortOrder,
                    timeZoneService.TimeZone,
                    so,
                    owner.TimestampOptions);
            }
            else if (@params.Device is IMonRestRequesterPrototype httpRequester)
            {
                // The cast throws if a REST requester runs on a non-REST channel. The base URI is
                // built from the host, port and SSL flag only, with null for the last two parts.
                var cp = (IMonRestChannelPrototype)channelPrototype;
                var s = MonUriUtils.BuildUri(cp.Host, cp.Port, cp.UseSsl, null, null);
                var requestParameters = this.Owner.GetService<MonRestRequestParameterService>();
                queryOptions = new MonRestRequestOptions("da-read",
                    this._columnCollection,
                    this._sortedKeyColumns,
                    this._sortedFieldColumns,
                    this._sortedDataGroups,
                    timeZoneService.TimeZone, 
                    so, 
                    owner.TimestampOptions, s, 
                    httpRequester.Endpoint, 
                    httpRequester.HttpMethod, requestParameters.Headers, requestParameters.QueryParams);
            }
            else
            {
                // Any device that is neither an SQL nor a REST requester stops the poll here,
                // before a query or reader is created.
                throw new InvalidOperationException("Unknown prototype");
            }


            var isCustom = @params.Device is IMonCustomQueryTemplatePrototype;

            // Query text and parameter keys are cached per group by the query service; cache
            // entries are removed on attach, detach and dispose.
            var (buffer, pKeys) = queryService.GetOrAddQueryText(this, queryOptions, null, true, isCustom);

            // Pairs each columnar address with its info and handle; the cast throws if an address
            // was given a handle of another type.
            var columnarAddresses = this.GetColumnarAddresses()
                .Select(x => (x.Address, Info: (x.Info, Handle: (MonConnectorAddressHandle) x.Info.AddressInfo.Handle)));

            var keyNames = this._sortedKeyColumns.Select(x => x.Name);
            var dataNames = this._sortedFieldColumns.Select(x => x.Name);
            using var reader = driver.GetReader(@params.Device,
                columnarAddresses, keyNames, dataNames, owner.RequestTimeout);

            // Taken before the read starts and passed to every value and to the timeout exception
            // as the poll time.
            var start = DateTime.UtcNow;
           
            MonBeginReadResult beginReadResult;
            try
            {
                beginReadResult = await reader.BeginReadAsync(this.Owner, buffer, 
                    pKeys, @params.CancellationToken)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                // If the poll's own token was cancelled, cancellation propagates unchanged. Any
                // other cancellation, such as the reader's request timeout, becomes a
                // CommNotResponding polling error.
                @params.CancellationToken.ThrowIfCancellationRequested();
                throw new MonPollingGroupException("The request could not be completed due to a timeout.", ex, MonValueStatus.CommNotResponding, start);
            }
            
            // The throttle is checked only when the read reported errors, because && skips
            // IsTimeToEx otherwise and so leaves the last error time unchanged.
            if (beginReadResult.HasErrors && MonDateTimeUtils.IsTimeToEx(ref _lastErrorTime, 25000, true))
            {
                this.Owner.PollReadWriteErrorInterceptor(beginReadResult.SuppressedError);
                this.Owner.Log($"An error occurred while trying to read the data. {beginReadResult.SuppressedError.Message}", MonLogEventType.Error);
            }

            try
            {

                var o = @params.Device;
                foreach (var _ in reader.GetDataRows(@params.CancellationToken))
                {
                    // Each row is matched against the columnar addresses through a predicate on
                    // the handle's completion flag, and each match is processed with the device's
                    // status and timestamp settings.
                    foreach (var (address, valueIndex, (x, h)) in reader.MatchAddresses(snd => snd.Item2.IsCompleted))
                    {
                        ProcessValue(reader,
                            address.FieldName,
                            (TAddress) address,
                            valueIndex,
                            start,
                            o.StatusUsage,
                            o.StatusName,
                            o.TimestampUsage,
                            o.TimestampName,
                            o.TimestampOptions,
                            timeZoneService.TimeZone,
                            address.CursorMode,
                            address.RowIndex,
                            h,
                            x,
                            addressVs);
                    }


                    // Once every columnar handle is complete, the remaining rows are not read;
                    // IsCompleted throws if any handle is missing.
                    if (this.GetColumnarAddresses().Select(x => x.Item2).All(info => IsCompleted(info)))
                    {
                        break;
                    }
                }


                // Path addresses are read after the rows, using their own value, status and
                // timestamp paths instead of the device's column names.
                foreach (var (address, info) in this.GetPathAddresses())
                {
                    reader.SelectTokens(address);

                    while (reader.MoveNextToken())
                    {
                        var h = (MonConnectorAddressHandle)info.AddressInfo.Handle;
                        // An empty status path falls back to default status handling, and an empty
                        // timestamp path uses the current time. For example, with a status path
                        // but no timestamp path, the value takes its status from a field and its
                        // time from the current time.
                        var status = !string.IsNullOrEmpty(address.StatusPath)
                            ? MonStatusUsage.FieldValue
                            : MonStatusUsage.Default;

                        var timestamp = !string.IsNullOrEmpty(address.TimestampPath)
                            ? MonTimestampUsage.FieldValue
                            : MonTimestampUsage.CurrentTime;

                        ProcessValue(reader, address.ValuePath,
                            (TAddress) address, -1, start, status, address.StatusPath, timestamp, address.TimestampPath, o.TimestampOptions,
                            timeZoneService.TimeZone, MonDataSetAddressCursorMode.ByIndex, -1, h, info, addressVs);
                    }

                    
                }

                // If every address, columnar or path, completed during reading, no completion pass
                // is needed; the finally block still resets the handles.
                if (this.Addresses.Select(x => x.Value).All(info => IsCompleted(info)))
                {
                    return new MonAddressValueSetCollection(addressVs);
                }

                foreach (var (address, info) in this.Addresses)
                {
                    // Set addresses keep their own cursor mode, path addresses use ByIndex, and
                    // any other address type throws.
                    var cursorMode = (address as IMonAbstractSetAddressPrototype)?.CursorMode ?? (address is IMonPathDataAddressPrototype
                        ? MonDataSetAddressCursorMode.ByIndex
                        : throw new InvalidOperationException($"Unexpected type of address ({address.GetType().FullName})"));

                    CompleteProcessValue(info,
                        o.StatusUsage, cursorMode, address, start, addressVs);
                }
            }
            finally
            {
                // Runs on success, early return and exception alike, so no completion flag carries
                // over into the next poll.
                this.ResetAddressHandles();
            }

            return new MonAddressValueSetCollection(addressVs);
        }


        /// <summary>
        /// Throws SomethingWentWrongException if the handle is missing or is not a
        /// MonConnectorAddressHandle, because completion cannot be known without it.
        /// </summary>
        private static bool IsCompleted(MonPollingAddressInfo info)
        {
            var h = info.AddressInfo.Handle as MonConnectorAddressHandle;
            if (h == null)
            {
                throw new SomethingWentWrongException("Handle can't be null");
            }

            return h.IsCompleted;
        }

        /// <summary>
        /// Handles that are null or of another type are skipped instead of causing an exception.
        /// </summary>
        private void ResetAddressHandles()
        {
            foreach (var (address, info) in this.Addresses)
            {
                var r = info.AddressInfo.Handle as MonConnectorAddressHandle;
                r?.Reset();
            }
        }
    }
}
