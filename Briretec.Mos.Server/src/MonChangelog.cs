/*
 * Keeps the server's changelog: an ordered list of records keyed by (context uuid, transaction
 * id), which starts out with one initial record holding the server context's uid and a fresh
 * random transaction id. PullChanges copies the non-hidden transactions from the context change
 * tracker's undo stack into that list as descriptor-wrapped records, dropping the oldest when the
 * undo stack outgrows the free room. LoadOrCreate and Save move the list to and from a JSON file
 * wrapped in MonChangelogData, while GetNextRecords, IsLogged and LastRecordId let callers read it
 * by key.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Server.Properties;
using Newtonsoft.Json;

#endregion

namespace Briretec.Mos.Server
{
    // S.W.R._Changelogs_SHALL_use_JSON_as_a_storage_format
    // S.W.R._Changelogs_MUST_contain_headers_for_their_units
    // S.W.R._In_a_changelog_when_a_device_is_added_the_following_transactions_SHALL_be_logged
    // S.W.R._In_a_changelog_when_a_config_is_added_the_following_transactions_SHALL_be_logged
    public sealed class MonChangelog
    {
        public const int DefaultMaxRecordCount = 2000;
        public const string FILE_NAME = "changelog.json";

        private readonly int _maxRecordCount;
        private readonly IMonServerContext _context;
        private MonChangelogRecordCollection _changes;

        public MonChangelog(IMonServerContext context, int maxRecordCount)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            if (maxRecordCount <= 0) throw new ArgumentException(nameof(maxRecordCount));

            _context = context;
            _maxRecordCount = maxRecordCount;

            Reset();
        }

        public void PullChanges()
        {
            // Counts every transaction on the undo stack, hidden ones included, while
            // newTraceables below drops hidden ones; both limits below are computed from this
            // larger count.
            var journalCount = _context.ChangeTracker.UndoStackCount;
            var freeSlotCount = _maxRecordCount - _changes.Count;
            // The undo stack is read in reverse order and filtered lazily, so whichever branch
            // runs enumerates it afresh.
            var newTraceables = _context.ChangeTracker.UndoStack
                                        .Reverse()
                                        .Where(transaction => !transaction.Settings.Hide);

            // Situation 1: journal reaches the limit, rebuild the changelog from the most recent records.
            if (journalCount >= _maxRecordCount)
            {
                // Example: maximum 2000 and 2005 transactions give diff 5, so the first five
                // non-hidden entries of the reversed sequence are skipped, and the initial record
                // is not kept in the rebuilt collection.
                var diff = journalCount - _maxRecordCount;
                var newChanges = newTraceables
                                 .Skip(diff)
                                 .Select(t => ConstructRecordFromTransaction(t))
                                 .ToArray();

                _changes = new MonChangelogRecordCollection( newChanges );
                return;
            }

            // Situation 2: journal contains more records than the cached changelog can take, drop the oldest records.
            if (journalCount > freeSlotCount)
            {
                // Example: maximum 2000 with 1500 cached records leaves 500 free; 700 transactions
                // make begin 200, so the first 200 records, starting at index 0, are removed.
                var begin = journalCount - freeSlotCount;
                _changes.RemoveSpan(0, begin);
            }

            foreach (var record in newTraceables.Select(t => ConstructRecordFromTransaction(t)))
                _changes.Add(record);
        }

        public void Save(string filePath)
        {
            var serializer = MonJsonUtils.CreateDefaultSerializer();

            // FileMode.Create overwrites an existing file; exceptions from writing reach the
            // caller and the success message below is skipped.
            using (var stream = new FileStream(filePath, FileMode.Create))
            using (var writer = new StreamWriter(stream, null, -1, true))
            using (var jsonWriter = new JsonTextWriter(writer))
            {
                var data = new MonChangelogData(_changes.ToArray());
                serializer.Serialize(jsonWriter, data);
            }

            _context.Log(_context, "Changelog was saved successfully.", MonLogEventType.Info);
        }

        public IEnumerable<MonChangelogRecord> GetNextRecords((Guid, Guid) recordId)
        {
            var record = _changes.GetItem(recordId);
            if (record == null) throw new ArgumentException(Resources.Error_IllegalTransactionUuid);

            // The record's position plus one is where the returned records begin; for the last
            // record the loop does not run and the list is empty.
            var recordIndex = ((IMonIndexInfoProvider)record).Index.Get(_changes) + 1;
            var result = new List<MonChangelogRecord>(_changes.Count - recordIndex);

            for (var i = recordIndex; i < _changes.Count; i++)
            {
                var item = (MonChangelogRecord)_changes.GetItemByIndex(i);
                result.Add(item);
            }

            return result;
        }

        public static MonChangelog LoadOrCreate(IMonServerContext context, string filePath, int maxRecordCount)
        {
            if( context == null ) throw new ArgumentNullException( nameof(context) );

            if (string.IsNullOrWhiteSpace(filePath)) throw new ArgumentException(nameof(filePath));
            if (maxRecordCount <= 0) throw new ArgumentException(nameof(maxRecordCount));

            // Built first so that a missing or unreadable file still yields a changelog holding
            // just the initial record.
            var result = new MonChangelog(context, maxRecordCount);

            try
            {
                if (File.Exists(filePath))
                {
                    var serializer = MonJsonUtils.CreateDefaultSerializer();

                    using (var stream = new FileStream(filePath, FileMode.Open))
                    using (var reader = new StreamReader(stream))
                    using (var jsonReader = new JsonTextReader(reader))
                    {
                        var data = serializer.Deserialize<MonChangelogData>(jsonReader);
                        // A file containing only JSON null deserializes to null; throwing here
                        // routes it to the same error log as I/O and parse failures.
                        if (data == null) throw new InvalidOperationException("Unable to deserialize changelog records");

                        // Replaces the collection, and with it the initial record the constructor
                        // added.
                        result._changes = new MonChangelogRecordCollection(data.Changes);
                    }
                }
            }
            catch (Exception e)
            {
                var message = string.Format(Resources.Error_MonChangelog_FailedToLoadChangelogFromFile, e.Message);
                context.Log(context, message, MonLogEventType.Error);
            }

            return result;
        }

        public bool IsLogged(MonTransactionDescriptor descriptor)
        {
            return _changes.ContainsKey((descriptor.ContextUid, descriptor.TransactionId));
        }

        public void Reset()
        {
            _changes = new MonChangelogRecordCollection();

            // Each Reset creates a new random transaction id for this record, so its key differs
            // from the one before.
            var initRecord = MonInitialChangelogRecord.Create(_context);
            _changes.Add(initRecord);
        }

        /// <summary>
        /// Reads the key of the final record; Last() throws on an empty collection.
        /// </summary>
        public (Guid, Guid) LastRecordId => (_changes.Last().ContextUuid, _changes.Last().TransactionId);
        /// <summary>
        /// Returns the collection current at call time; Reset, LoadOrCreate and the rebuild in
        /// PullChanges replace it, so a held reference goes stale.
        /// </summary>
        public IEnumerable<MonChangelogRecordBase> Changes => _changes;

        internal static MonChangelogRecord ConstructRecordFromTransaction(MonTransaction transaction)
        {
            var descriptor = transaction.Descriptor;

            // A fresh interceptor is created for every record through its parameterless
            // constructor, and its Update runs before the descriptor is wrapped, so the record
            // keeps whatever Update changed.
            if (transaction.Settings.WriteInterceptor != null)
            {
                var interceptor = (MonDescriptorInterceptor) Activator.CreateInstance(transaction.Settings.WriteInterceptor);
                interceptor.Update(descriptor);
            }

            return new MonChangelogRecord(descriptor);
        }
    }

    /// <summary>
    /// Root object of the changelog file; Json.NET fills the get-only Changes through the
    /// constructor parameter of the same name.
    /// </summary>
    public class MonChangelogData
    {
        public MonChangelogRecordBase[] Changes { get; }

        public MonChangelogData(MonChangelogRecordBase[] changes)
        {
            Changes = changes;
        }
    }

    public abstract class MonChangelogRecordBase : IMonIndexInfoProvider
    {
        #region IMonIndexInfoProvider

        /// <summary>
        /// Each record gets its own index info, which GetNextRecords queries for the record's
        /// position in the collection.
        /// </summary>
        IMonIndexInfo IMonIndexInfoProvider.Index { get; } = new MonHybridIndexInfo(1);

        #endregion

        #region Fields

        /// <summary>
        /// Both ids are written under short property names through MonGuidToBase64JsonConverter.
        /// </summary>
        [ JsonProperty( "ctxUuid" ), JsonConverter( typeof( MonGuidToBase64JsonConverter ) ) ]
        public abstract Guid ContextUuid { get; }

        [ JsonProperty( "transId" ), JsonConverter( typeof( MonGuidToBase64JsonConverter ) ) ]
        public abstract Guid TransactionId { get; }

        #endregion
    }

    public class MonChangelogRecord : MonChangelogRecordBase
    {
        public MonChangelogRecord(MonTransactionDescriptor descriptor)
        {
            Descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
        }

        /// <summary>
        /// Left out of JSON here because both ids come from the descriptor, which is serialized
        /// instead.
        /// </summary>
        [JsonIgnore]
        public override Guid ContextUuid => Descriptor.ContextUid;
        [JsonIgnore]
        public override Guid TransactionId => Descriptor.TransactionId;

        public MonTransactionDescriptor Descriptor { get; }
    }

    public class MonInitialChangelogRecord : MonChangelogRecordBase
    {
        #region Constructors

        private MonInitialChangelogRecord(Guid contextUuid)
        {
            // An empty context uid is rejected in both constructors, including when a stored
            // record is deserialized.
            if (contextUuid == Guid.Empty) throw new ArgumentException(nameof(contextUuid));

            ContextUuid = contextUuid;
            TransactionId = Guid.NewGuid();
        }

        /// <summary>
        /// Used by Json.NET when loading, so a stored initial record keeps its transaction id
        /// instead of getting a new one.
        /// </summary>
        [JsonConstructor]
        private MonInitialChangelogRecord(Guid contextUuid, Guid transactionId)
        {
            if (contextUuid == Guid.Empty) throw new ArgumentException(nameof(contextUuid));

            ContextUuid = contextUuid;
            TransactionId = transactionId;
        }

        #endregion

        public static MonInitialChangelogRecord Create( IMonServerContext context )
        {
            return new MonInitialChangelogRecord( context.GetUid() );
        }

        #region Fields

        public override Guid ContextUuid { get; }
        public override Guid TransactionId { get; }

        #endregion

    }

    public class MonChangelogRecordCollection : MonHashedCollectionInternal<(Guid, Guid), MonChangelogRecordBase>
    {
        public MonChangelogRecordCollection() : this(null)
        {

        }

        public MonChangelogRecordCollection(IEnumerable<MonChangelogRecordBase> sourceItems)
            : base(null,
                   x => (x.ContextUuid, x.TransactionId),
                   sourceItems,
                   null)
        {

        }
    }
}
