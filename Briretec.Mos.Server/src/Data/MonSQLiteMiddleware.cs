/*
 * Keeps the server's tracked configuration objects in memory as eight sectioned buffers, one per
 * object category, and persists them to a SQLite file with one table per category plus a key/value
 * info table. Build or Restore partitions the slot items by category and creates every buffer
 * once, ApplyChanges then resets, adds or updates slots, and SaveData writes only what changed
 * inside one transaction before marking every buffer unchanged. GetConfiguration and LoadData turn
 * the sections into one JSON stream, keyed by category name and wrapped under "ot", and
 * SaveConfiguration reads that same layout back into the tables. Static helpers open the file
 * through a throwaway instance to read a category, read the data version or reset the admin
 * password.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.DataModel.Composer;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Transactions;
using MoreLinq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Server.Data
{
    /// <summary>
    /// One instance owns the eight buffers in _buffers, and every database call opens and disposes
    /// its own connection. ApplyChanges, GetConfiguration and SaveData dereference every buffer, so
    /// Build or Restore must have run on the instance first.
    /// </summary>
    public class MonSQLiteMiddleware : IDisposable
    {
        #region DEFAULTS

        /// <summary>
        /// This is a relative path under the data folder; GetConnection and IsSchemaExist combine
        /// it with the working directory.
        /// </summary>
        public static readonly string DefaultFilePath = Path.Combine(DatabaseFolderName, DatabaseFileName);

        #endregion DEFAULTS

        #region DATA

        /// <summary>
        /// Given in seconds and set on each command, except the VACUUM command in Vacuum, which
        /// keeps the provider's default.
        /// </summary>
        private const int DefaultCommandTimeout = 120;

        /// <summary>
        /// This key is used both for the info table row and for the options entry in the
        /// configuration JSON, so LoadData and SaveConfiguration find the options under the same
        /// name that SaveInfoPrivate and ToConfigurationInternal write.
        /// </summary>
        private const string MiddlewareOptionsAttribute = "options";

        /// <summary>
        /// DropSchema, CreateSchema and LoadData iterate these values, and a buffer type with no
        /// entry here would make the indexers in SaveBuffer, SaveConfiguration and LoadSections
        /// throw.
        /// </summary>
        private static readonly Dictionary<MonBufferType, string> BufferTableNames =
            new Dictionary<MonBufferType, string>
            {
                { MonBufferType.Defaults, "tbl_buf_defaults" },
                { MonBufferType.Security, "tbl_buf_security" },
                { MonBufferType.Tags, "tbl_buf_tags" },
                { MonBufferType.Devices, "tbl_buf_devices" },
                { MonBufferType.TimeSeries, "tbl_buf_time_series" },
                { MonBufferType.Stores, "tbl_buf_stores" },
                { MonBufferType.Scripts, "tbl_buf_scripts" },
                { MonBufferType.Other, "tbl_buf_other" }
            };

        /// <summary>
        /// Every key is present from the start with a null value, so indexing by any buffer type
        /// never misses, and a null value means Build or Restore has not run yet.
        /// </summary>
        private readonly Dictionary<MonBufferType, MonDataBuffer<MonSlotItem<IMonTrackingObject, Stream>>> _buffers =
            new Dictionary<MonBufferType, MonDataBuffer<MonSlotItem<IMonTrackingObject, Stream>>>
            {
                { MonBufferType.Defaults, null },
                { MonBufferType.Security, null },
                { MonBufferType.Tags, null },
                { MonBufferType.Devices, null },
                { MonBufferType.TimeSeries, null },
                { MonBufferType.Stores, null },
                { MonBufferType.Scripts, null },
                { MonBufferType.Other, null }
            };

        /// <summary>
        /// This is the root directory for every database path, passed to Path.Combine in
        /// GetConnection and IsSchemaExist.
        /// </summary>
        private readonly string _workingDirectory;
        private readonly MonSqliteMiddlewareOptions _options;
        /// <summary>
        /// The version and revision are stamped into the info table on every save, so saved data is
        /// always marked with the migrator's latest version, whatever version it was loaded from.
        /// </summary>
        private readonly Version _version;
        private readonly int _revision;

        #endregion DATA

        #region PUBLIC

        public const string DatabaseFolderName = "data";
        public const string DatabaseFileName = "mosdata.dat";

        #endregion PUBLIC

        #region PRIVATE

        #region DATA STRUCTURES

        /// <summary>
        /// This is a key/value table holding version, revision, user, server id, hint, save time
        /// and options, one row per attribute.
        /// </summary>
        private const string INFO_TABLE_NAME = "tbl_info";
        private const int MMAP_SIZE = 20971520;
        private const int PAGE_SIZE = 32768;

        /// <summary>
        /// There is one row per section, and the integer primary key section_index doubles as the
        /// rowid, which SaveStreamedSection uses to open the blob. json_data holds the JSON text
        /// made by TransformSectionToStream.
        /// </summary>
        private const string CREATE_BUFFER_TABLE_SQL = @"CREATE TABLE IF NOT EXISTS ""{0}"" (
""section_index"" integer PRIMARY KEY NOT NULL,
""json_data"" text NULL);";

        private const string CREATE_INFO_TABLE_SQL = @"CREATE TABLE IF NOT EXISTS ""{0}"" (
""attribute_name""	TEXT PRIMARY KEY NOT NULL,
""attribute_value""	TEXT)";

        #endregion DATA STRUCTURES

        #region INFO TABLE

        private const string ATTR_VERSION = "version";

        private const string ATTR_REVISION = "revision";
        private const string ATTR_USER = "user";
        private const string ATTR_SRVUUID = "srvuuid";
        private const string ATTR_HINT = "hint";
        private const string ATTR_UTCTIME = "utctime";
        private const string ATTR_OPTIONS = "options";

        #endregion INFO TABLE

        /// <summary>
        /// These bytes produce the text {"section":[ and open every section document.
        /// SectionEndBytes closes it with ]}.
        /// </summary>
        private static readonly byte[] SectionStartBytes = Encoding.UTF8.GetBytes(
            string.Format(@"{{""{0}"":[", "section"));

        private static readonly byte[] SectionEndBytes = Encoding.UTF8.GetBytes(@"]}");

        /// <summary>
        /// Each slot is written as {"data":&lt;serialized slot&gt;,"slot":N}. This prefix opens it,
        /// and the suffix built in TransformSectionToStream closes it.
        /// </summary>
        private static readonly byte[] StartSlotBytes = Encoding.UTF8.GetBytes(
            string.Format(@"{{""{0}"":", "data"));

        #endregion PRIVATE

        #region INITIALIZATION

        /// <summary>
        /// Only stores state; no file is touched until a database method runs. A null
        /// workingDirectory is not checked here and only surfaces later in Path.Combine.
        /// </summary>
        public MonSQLiteMiddleware(string workingDirectory, MonSqliteMiddlewareOptions options)
        {
            _workingDirectory = workingDirectory;
            _options = options ?? throw new ArgumentNullException(nameof(options));
            _version = MonDataMigrator.LastVersion;
            _revision = MonDataMigrator.LAST_REVISION;
        }

        #endregion INITIALIZATION

        #region ITEM BUILD & RESTORE

        /// <summary>
        /// Every object type that can be saved must appear in this switch. An unlisted type throws
        /// ArgumentOutOfRangeException, which aborts BuildOrRestore and ApplyChanges.
        /// </summary>
        private MonBufferType GetBufferType(IMonTrackingObject subject)
        {
            if (subject == null)
                throw new ArgumentNullException(nameof(subject));
            switch (subject.ObjectType)
            {
                // The managers are the heads of the object tree, looked up in this buffer on load.
                case MonObjectType.ServerManager:
                case MonObjectType.SecurityManager:
                case MonObjectType.DeviceManager:
                case MonObjectType.TagsManager:
                case MonObjectType.OpcUaManager:
                case MonObjectType.ScriptManager:
                case MonObjectType.StoreManager:
                case MonObjectType.TimeSeriesManager:
                case MonObjectType.OpcUaSecurityPolicy:
                case MonObjectType.OpcUaEndpoint:
                case MonObjectType.OpcUaPlanItem:
                case MonObjectType.OpcUaAlias:
                case MonObjectType.Certificate:
                    return MonBufferType.Defaults;

                case MonObjectType.Role:
                case MonObjectType.User:
                case MonObjectType.UserRole:
                case MonObjectType.ClientRight:
                    return MonBufferType.Security;

                case MonObjectType.TagGroup:
                case MonObjectType.Tag:
                case MonObjectType.ValueConverter:
                    return MonBufferType.Tags;

                case MonObjectType.DeviceGroup:
                case MonObjectType.Device:
                case MonObjectType.DevicePart:
                case MonObjectType.DataAddress:
                case MonObjectType.DataAddressPart:
                    return MonBufferType.Devices;

                case MonObjectType.TimeSeries:
                case MonObjectType.TimeSeriesGroup:
                    return MonBufferType.TimeSeries;

                case MonObjectType.StoreProvider:
                case MonObjectType.StoreAddress:
                    return MonBufferType.Stores;

                case MonObjectType.Module:
                case MonObjectType.IncludedModule:
                case MonObjectType.ExpressionGroup:
                case MonObjectType.Expression:
                case MonObjectType.ExpressionTrigger:
                case MonObjectType.MonMethodInputArgument:
                case MonObjectType.MonMethodOutputArgument:
                    return MonBufferType.Scripts;

                // ReferenceInfo is the only type routed to the Other buffer.
                case MonObjectType.ReferenceInfo:
                    return MonBufferType.Other;
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// The value is passed as the section size to MonDataBuffer.Build or Restore, so changing
        /// an option changes how slots are grouped into sections, and therefore into table rows.
        /// </summary>
        private int GetSectionSize(MonBufferType bufferType)
        {
            switch (bufferType)
            {
                case MonBufferType.Defaults: return _options.DefaultsBufferSize;
                case MonBufferType.Security: return _options.SecurityBufferSize;
                case MonBufferType.Tags: return _options.TagsBufferSize;
                case MonBufferType.Devices: return _options.DevicesBufferSize;
                case MonBufferType.TimeSeries: return _options.TimeSeriesBufferSize;
                case MonBufferType.Stores: return _options.StoresBufferSize;
                case MonBufferType.Scripts: return _options.ScriptsBufferSize;
                case MonBufferType.Other: return _options.OtherBufferSize;
            }
            throw new ArgumentOutOfRangeException(nameof(bufferType), bufferType, null);
        }

        /// <summary>
        /// Partitions the slots in two passes. The first pass counts each category, so every list
        /// is allocated with its exact capacity, and the second pass fills the lists, keeping the
        /// input order within each category. Only then is createBuffer called once per category
        /// with that category's section size.
        /// </summary>
        private void BuildOrRestore(IList<MonSlotItem<IMonTrackingObject, Stream>> slots,
            Func<int, List<MonSlotItem<IMonTrackingObject, Stream>>, MonDataBuffer<MonSlotItem<IMonTrackingObject, Stream>>> createBuffer)
        {
            if (slots == null) throw new ArgumentNullException(nameof(slots));
            if (createBuffer == null) throw new ArgumentNullException(nameof(createBuffer));

            // Build or Restore may run only once per instance. If any buffer has already been
            // created, this throws instead of replacing it.
            if (_buffers.Values.Any(b => b != null))
                throw new SomethingWentWrongException("Buffers contains a null reference");

            int defaultCount = 0, securityCount = 0, tagsCount = 0,
                devicesCount = 0, timeSeriesCount = 0, storesCount = 0, scriptsCount = 0, otherCount = 0;
            // GetBufferType throws on an unmapped type during this counting pass, before any
            // buffer is assigned, so such a failure leaves every buffer null.
            foreach (var slot in slots)
            {
                var bufferType = GetBufferType(slot.Subject);
                switch (bufferType)
                {
                    case MonBufferType.Defaults: defaultCount++; break;
                    case MonBufferType.Security: securityCount++; break;
                    case MonBufferType.Tags: tagsCount++; break;
                    case MonBufferType.Devices: devicesCount++; break;
                    case MonBufferType.TimeSeries: timeSeriesCount++; break;
                    case MonBufferType.Stores: storesCount++; break;
                    case MonBufferType.Scripts: scriptsCount++; break;
                    case MonBufferType.Other: otherCount++; break;
                    // This branch cannot be reached while GetBufferType returns only the eight
                    // listed values. It only guards against a new enum value being added without a
                    // matching case here.
                    default: throw new ArgumentOutOfRangeException(nameof(bufferType));
                }
            }
            
            var defaults = new List<MonSlotItem<IMonTrackingObject, Stream>>(defaultCount);
            var security = new List<MonSlotItem<IMonTrackingObject, Stream>>(securityCount);
            var tags = new List<MonSlotItem<IMonTrackingObject, Stream>>(tagsCount);
            var devices = new List<MonSlotItem<IMonTrackingObject, Stream>>(devicesCount);
            var timeSeries = new List<MonSlotItem<IMonTrackingObject, Stream>>(timeSeriesCount);
            var stores = new List<MonSlotItem<IMonTrackingObject, Stream>>(storesCount);
            var scripts = new List<MonSlotItem<IMonTrackingObject, Stream>>(scriptsCount);
            var other = new List<MonSlotItem<IMonTrackingObject, Stream>>(otherCount);

            foreach (var slot in slots)
            {
                switch (GetBufferType(slot.Subject))
                {
                    case MonBufferType.Defaults: defaults.Add(slot); break;
                    case MonBufferType.Security: security.Add(slot); break;
                    case MonBufferType.Tags: tags.Add(slot); break;
                    case MonBufferType.Devices: devices.Add(slot); break;
                    case MonBufferType.TimeSeries: timeSeries.Add(slot); break;
                    case MonBufferType.Stores: stores.Add(slot); break;
                    case MonBufferType.Scripts: scripts.Add(slot); break;
                    case MonBufferType.Other: other.Add(slot); break;
                    default: throw new ArgumentOutOfRangeException("bufferType");
                }
            }

            // Item order has no matter for building the config (it's all put into the dictionary)
            _buffers[MonBufferType.Defaults] = createBuffer.Invoke(GetSectionSize(MonBufferType.Defaults), defaults);
            _buffers[MonBufferType.Security] = createBuffer.Invoke(GetSectionSize(MonBufferType.Security), security);
            _buffers[MonBufferType.Devices] = createBuffer.Invoke(GetSectionSize(MonBufferType.Devices), devices);
            _buffers[MonBufferType.Stores] = createBuffer.Invoke(GetSectionSize(MonBufferType.Stores), stores);
            _buffers[MonBufferType.Tags] = createBuffer.Invoke(GetSectionSize(MonBufferType.Tags), tags);
            _buffers[MonBufferType.TimeSeries] = createBuffer.Invoke(GetSectionSize(MonBufferType.TimeSeries), timeSeries);
            _buffers[MonBufferType.Scripts] = createBuffer.Invoke(GetSectionSize(MonBufferType.Scripts), scripts);
            _buffers[MonBufferType.Other] = createBuffer.Invoke(GetSectionSize(MonBufferType.Other), other);

            // The managers that head the object tree map to Defaults, so a slot list without any
            // of them is rejected. The check runs after all eight buffers are assigned, so after
            // this throw the instance cannot be built again.
            if (_buffers[MonBufferType.Defaults].IsEmpty)
                throw new SomethingWentWrongException("No defaults");
        }

        /// <summary>
        /// Build and Restore share the partitioning in BuildOrRestore and differ only in which
        /// MonDataBuffer factory creates each buffer.
        /// </summary>
        public void Build(IList<MonSlotItem<IMonTrackingObject, Stream>> slots)
        {
            BuildOrRestore(slots, (size, list) => MonDataBuffer<MonSlotItem<IMonTrackingObject, Stream>>.Build(size, list));
        }

        public void Restore(IList<MonSlotItem<IMonTrackingObject, Stream>> slots)
        {
            BuildOrRestore(slots, (size, list) => MonDataBuffer<MonSlotItem<IMonTrackingObject, Stream>>.Restore(size, list));
        }

        /// <summary>
        /// Dead objects are handled before new or changed slots, and the reporter, when given, is
        /// ticked once per processed item. Either list may be null, and is then skipped.
        /// </summary>
        public void ApplyChanges(IList<MonSlotItem<IMonTrackingObject, Stream>> slots,
            IList<IMonTrackingObject> deadObjects, MonProgressReporter reporter)
        {
            if (deadObjects != null)
            {
                // A single one-element array is reused so the array-based buffer API can be called
                // once per object without allocating for each item.
                var buffer = new IMonTrackingObject[1];
                foreach (var deadObject in deadObjects)
                {
                    buffer[0] = deadObject;
                    var bufferType = GetBufferType(deadObject);
                    _buffers[bufferType].ResetSlots(buffer);
                    reporter?.UpdateOperationCount();
                }
            }

            if (slots != null)
            {
                var buffer = new MonSlotItem<IMonTrackingObject, Stream>[1];
                foreach (var slot in slots)
                {
                    buffer[0] = slot;
                    var bufferType = GetBufferType(slot.Subject);
                    var collection = _buffers[bufferType];
                    // The subject must implement IMonTrackingHelper, or the cast throws. IsNew is
                    // tested first, so an object that is both new and important is added with
                    // SetSlots, not updated. An object that is neither throws.
                    var state = ((IMonTrackingHelper)slot.Subject).State;
                    if (state.IsNew) collection.SetSlots(buffer);
                    else if (state.IsImportant) collection.UpdateSlots(buffer);
                    else throw new SomethingWentWrongException("Unexpected subject (unexpected state)");
                    reporter?.UpdateOperationCount();
                }
            }

            // Dismantle sections if necessary
            foreach (var buffer in _buffers.Values)
            {
                // The threshold comes from the options. For example, with MaxDeadBufferCount set
                // to 3, a buffer holding 3 dead sections is passed to FreeSpace, while one holding
                // 2 is left as is.
                if (buffer.DeadSectionCount >= _options.MaxDeadBufferCount)
                {
                    buffer.FreeSpace();
                }
            }
        }

        #endregion ITEM BUILD & RESTORE

        #region TO CONFIGURATION

        /// <summary>
        /// Builds the section JSON lazily as an array of streams that MonCombinedStream reads in
        /// sequence: a start marker, then three streams per slot (prefix, payload, suffix), then an
        /// end marker. For example, with section.Count = 2 the array has 2*3+2 = 8 entries: index 0
        /// is the start, 1–3 are the first slot, 4–6 the second, and 7 the end.
        /// </summary>
        private Stream TransformSectionToStream(MonDataSection<MonSlotItem<IMonTrackingObject, Stream>> section, MonBufferType bufferType,
            Func<MonSlotItem<IMonTrackingObject, Stream>, Stream> reserializerFunction)
        {
            var slotIndex = 0;
            var streamCount = section.Count * 3 + 2;
            var streams = new Stream[streamCount]; // 2 ::= <slot_section_begin> <slot_section_end>

            var slots = section.GetSlots();
            streams[0] = new MemoryStream(SectionStartBytes);
            foreach (var slot in slots)
            {
                // Null slots are skipped without advancing slotIndex, so the remaining slots stay
                // packed right after the start marker.
                if (slot == null) continue;
                var startIndex = slotIndex * 3 + 1;

                streams[startIndex] = new MemoryStream(StartSlotBytes);

                // Without a reserializer, the slot's own Serialized stream goes straight into the
                // combined stream, so it is read from wherever its position stands.
                streams[startIndex + 1] = reserializerFunction == null ?
                    slot.Serialized : reserializerFunction.Invoke(slot);

                byte[] end;
                // The invariant culture keeps the slot number in plain digits, and the doubled
                // brace in the format emits one literal closing brace, giving for example
                // ,"slot":7}.
                var endStr = string.Format(CultureInfo.InvariantCulture, @",""{0}"":{1}}}", "slot", slot.SlotNumber);
                // A comma separates slots, and the last one, where slotIndex equals section.Count
                // − 1, gets none, which keeps the JSON array valid.
                if (slotIndex < section.Count - 1)
                {
                    end = Encoding.UTF8.GetBytes(endStr + ",");
                }
                else
                {
                    end = Encoding.UTF8.GetBytes(endStr);
                }
                streams[startIndex + 2] = new MemoryStream(end);
                slotIndex++;
            }
            streams[streamCount - 1] = new MemoryStream(SectionEndBytes);
            return new MonCombinedStream(streams);
        }

        private Stream TransformSectionToStream(MonDataSection<MonSlotItem<IMonTrackingObject, Stream>> section, MonBufferType bufferType)
        {
            return TransformSectionToStream(section, bufferType, null);
        }

        /// <summary>
        /// Wraps each category's section streams in an array named "buffer" and keys the result by
        /// the buffer type's enum name. It adds the serialized _options under "options" and
        /// combines everything into one object under "ot", which is the layout SaveConfiguration
        /// expects. Dictionary.Add would throw if an enum name ever equalled "options".
        /// </summary>
        private Stream ToConfigurationInternal(IDictionary<MonBufferType, IList<Stream>> data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            var dicForCombining = new Dictionary<string, Stream>();
            foreach (var item in data)
            {
                var bufferType = item.Key;
                var combinedStream = MonJsonUtils.CombineArray(item.Value, "buffer");
                dicForCombining.Add(bufferType.ToString(), combinedStream);
            }

            var optionsStream = MonJsonUtils.SerializeToStream(_options);
            dicForCombining.Add(MiddlewareOptionsAttribute, optionsStream);

            return MonJsonUtils.CombineObject(dicForCombining, "ot");
        }

        /// <summary>
        /// Every buffer must be Unchanged, which SaveData sets after a commit, so the configuration
        /// reflects exactly what is on disk. The first altered buffer makes the method throw before
        /// any stream is built.
        /// </summary>
        public Stream GetConfiguration(Func<MonSlotItem<IMonTrackingObject, Stream>, Stream> reserializerFunction)
        {
            var data = new Dictionary<MonBufferType, IList<Stream>>();
            foreach (var bufferGroup in _buffers)
            {
                var bufferType = bufferGroup.Key;
                var buffer = bufferGroup.Value;
                if (buffer.State != MonDataBufferState.Unchanged)
                    throw new InvalidOperationException($"The buffer '{bufferType}' is in an altered state");

                var sectionStreams = new List<Stream>(buffer.GetSections().Count);
                foreach (var section in buffer.GetSections())
                {
                    var sectionStream = TransformSectionToStream(section, bufferType, reserializerFunction);
                    sectionStreams.Add(sectionStream);
                }

                data.Add(bufferType, sectionStreams);
            }

            // The migrator's version comments are placed in front of the JSON body in the returned
            // stream.
            var migratorStream = new MemoryStream(
                Encoding.UTF8.GetBytes(MonDataMigrator.GetLastVersionAsComments()));

            var dataStreams = ToConfigurationInternal(data);
            return new MonCombinedStream(migratorStream, dataStreams);
        }

        public Stream GetConfiguration()
        {
            return GetConfiguration(null);
        }

        #endregion TO CONFIGURATION

        #region DATABASE

        /// <summary>
        /// Returns a new connection to the DB. Don't need to close it: 'using' will do it.
        /// </summary>
        /// <param name="openMode">the mode to open DB in</param>
        /// <param name="filePath">a relative file path</param>
        /// <returns>a new connection to the DB</returns>
        private SqliteConnection GetConnection(SqliteOpenMode openMode, string filePath)
        {
            // Path.Combine returns filePath unchanged if it is rooted. Pooling is off, so
            // disposing the connection really closes the file instead of returning it to a pool.
            var absolutePath = Path.Combine(_workingDirectory, filePath);
            var connectionString = new SqliteConnectionStringBuilder
            {
                Pooling = false,
                Mode = openMode,
                DataSource = absolutePath
            }.ToString();
            return new SqliteConnection(connectionString);
        }

        /// <summary>
        /// Returns a new connection to the DB. Don't need to close it: 'using' will do it.
        /// </summary>
        /// <param name="openMode">the mode to open DB in</param>
        /// <returns>a new connection to the DB</returns>
        private SqliteConnection GetConnection(SqliteOpenMode openMode)
        {
            return GetConnection(openMode, DefaultFilePath);
        }

        /// <summary>
        /// Every method calls this right after Open. journal_mode=wal is stored in the file itself,
        /// but synchronous, temp_store and mmap_size last only for the connection, so a new
        /// connection that skipped this would run with SQLite's defaults.
        /// </summary>
        private void SetupPragmas(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandTimeout = DefaultCommandTimeout;

                command.CommandText = // If PRAGMA statement fails, no exceptions are thrown, it works as a noop
                    "PRAGMA journal_mode=wal;" +
                    "PRAGMA synchronous = normal;" +
                    "PRAGMA temp_store = memory;" +
                    "PRAGMA mmap_size = " + MMAP_SIZE.ToString(CultureInfo.InvariantCulture) + ";" +
                    "PRAGMA page_size = " + PAGE_SIZE.ToString(CultureInfo.InvariantCulture);
                command.ExecuteNonQuery();
            }
        }

        private void DropTable(SqliteConnection connection, string tableName)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandTimeout = DefaultCommandTimeout;
                // The table name is formatted into the SQL, so it must come only from the constant
                // names in BufferTableNames or INFO_TABLE_NAME.
                var sql = string.Format(@"DROP TABLE IF EXISTS ""{0}""", tableName);
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Drops all eight buffer tables and then the info table. Callers follow this with
        /// CreateSchema inside the same transaction.
        /// </summary>
        private void DropSchema(SqliteConnection connection)
        {
            foreach (var tableName in BufferTableNames.Values)
            {
                DropTable(connection, tableName);
            }
            DropTable(connection, INFO_TABLE_NAME);
        }

        private void CreateBufferTable(SqliteConnection connection, string tableName)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandTimeout = DefaultCommandTimeout;
                var sql = string.Format(CREATE_BUFFER_TABLE_SQL, tableName);
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Because of IF NOT EXISTS, running this on an existing schema leaves the tables and their
        /// rows untouched.
        /// </summary>
        private void CreateSchema(SqliteConnection connection)
        {
            foreach (var tableName in BufferTableNames.Values)
            {
                CreateBufferTable(connection, tableName);
            }

            using (var command = connection.CreateCommand())
            {
                command.CommandTimeout = DefaultCommandTimeout;
                var sql = string.Format(CREATE_INFO_TABLE_SQL, INFO_TABLE_NAME);
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Writes a section in two steps. An upsert first reserves a zero-filled blob exactly
        /// stream.Length bytes long and returns the row's rowid, and the bytes are then streamed
        /// into that blob through incremental blob I/O. The stream must therefore report its Length
        /// and be positioned at its start, because a SQLite blob cannot grow beyond its reserved
        /// size.
        /// </summary>
        private void SaveStreamedSection(SqliteConnection connection, string tableName, int index, Stream stream)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandTimeout = DefaultCommandTimeout;
                var sql = $@"INSERT INTO {tableName}(section_index, json_data)
VALUES ($secind, zeroblob($length))
ON CONFLICT(section_index) DO UPDATE SET json_data = excluded.json_data
RETURNING rowid;";
                command.CommandText = sql;
                command.Parameters.AddWithValue("$secind", index);
                command.Parameters.AddWithValue("$length", stream.Length);
                // Since section_index is declared as an integer primary key, the returned rowid
                // equals the section index.
                var key = (long)command.ExecuteScalar();
                // The false argument opens the blob for writing, and disposing it before the
                // command ends the blob handle.
                using (var blobStream = new SqliteBlob(connection, tableName, "json_data", key, false))
                {
                    stream.CopyTo(blobStream);
                }
            }
        }

        /// <summary>
        /// Serializes the token into memory first, because SaveStreamedSection needs the full
        /// length up front to reserve the blob.
        /// </summary>
        private void SaveJsonSection(SqliteConnection connection, string tableName, int index, JToken json)
        {
            var ms = new MemoryStream();
            // leaveOpen is true, so disposing the writers flushes into ms without closing it.
            using (var sw = new StreamWriter(ms, null, -1, true))
            {
                using (var writer = new JsonTextWriter(sw))
                {
                    json.WriteTo(writer);
                }
            }
            // SaveStreamedSection copies from the current position, so the stream is rewound after
            // writing.
            ms.Seek(0, SeekOrigin.Begin);
            SaveStreamedSection(connection, tableName, index, ms);
        }

        /// <summary>
        /// Chooses how much of one buffer to write. An Unchanged buffer is skipped unless Rewrite
        /// is set, an empty buffer gets a recreated empty table, and a Collapsed buffer or a
        /// Rewrite gets a fresh table with every section written. For example, a Modified buffer
        /// with sections 0–4 where only section 2 has changes upserts just row 2.
        /// </summary>
        private void SaveBuffer(MonSaveDataOptions saveOptions,
            SqliteConnection connection, MonBufferType bufferType, MonDataBuffer<MonSlotItem<IMonTrackingObject, Stream>> buffer)
        {
            if (buffer.State == MonDataBufferState.Unchanged && !saveOptions.Rewrite) return;

            var tableName = BufferTableNames[bufferType];
            if (!buffer.IsEmpty)
            {
                if (buffer.State == MonDataBufferState.Collapsed || saveOptions.Rewrite)
                {
                    DropTable(connection, tableName);
                    CreateBufferTable(connection, tableName);
                }
                foreach (var section in buffer.GetSections())
                {
                    // Only a Modified buffer is filtered by HasChanges. In every other state that
                    // reaches this point, all sections are written.
                    if (buffer.State != MonDataBufferState.Modified
                        || section.HasChanges
                        || saveOptions.Rewrite)
                    {
                        // Each section stream is disposed right after its bytes reach the blob.
                        using (var sectionStream = TransformSectionToStream(section, bufferType))
                        {
                            SaveStreamedSection(connection, tableName, section.Index, sectionStream);
                        }
                    }
                }
            }
            else
            {
                DropTable(connection, tableName);
                CreateBufferTable(connection, tableName);
            }
        }

        /// <summary>
        /// Takes the options as a parameter because SaveConfiguration stores options parsed from an
        /// uploaded config, while SaveData stores _options. Each attribute is upserted, so the info
        /// table keeps one row per attribute name.
        /// </summary>
        private static void SaveInfoPrivate(SqliteConnection connection, MonSaveDataOptions saveOptions,
            Version version, int revision, MonSqliteMiddlewareOptions middlewareOptions)
        {
            if (middlewareOptions == null)
                throw new ArgumentNullException(nameof(middlewareOptions));

            using (var command = connection.CreateCommand())
            {
                command.CommandTimeout = DefaultCommandTimeout;
                var sql = $@"
INSERT INTO {INFO_TABLE_NAME}(attribute_name, attribute_value) VALUES ($attr_version,    $attr_version_value)
ON CONFLICT(attribute_name) DO UPDATE SET attribute_value = excluded.attribute_value;

INSERT INTO {INFO_TABLE_NAME}(attribute_name, attribute_value) VALUES ($attr_revision,   $attr_revision_value)
ON CONFLICT(attribute_name) DO UPDATE SET attribute_value = excluded.attribute_value;

INSERT INTO {INFO_TABLE_NAME}(attribute_name, attribute_value) VALUES ($attr_user,       $attr_user_value)
ON CONFLICT(attribute_name) DO UPDATE SET attribute_value = excluded.attribute_value;

INSERT INTO {INFO_TABLE_NAME}(attribute_name, attribute_value) VALUES ($attr_srvuuid,    $attr_srvuuid_value)
ON CONFLICT(attribute_name) DO UPDATE SET attribute_value = excluded.attribute_value;

INSERT INTO {INFO_TABLE_NAME}(attribute_name, attribute_value) VALUES ($attr_hint,       $attr_hint_value)
ON CONFLICT(attribute_name) DO UPDATE SET attribute_value = excluded.attribute_value;

INSERT INTO {INFO_TABLE_NAME}(attribute_name, attribute_value) VALUES ($attr_utctime,    $attr_utctime_value)
ON CONFLICT(attribute_name) DO UPDATE SET attribute_value = excluded.attribute_value;

INSERT INTO {INFO_TABLE_NAME}(attribute_name, attribute_value) VALUES ($attr_options,    $attr_options_value)
ON CONFLICT(attribute_name) DO UPDATE SET attribute_value = excluded.attribute_value;";

                command.CommandText = sql;

                command.Parameters.AddWithValue("$attr_version", ATTR_VERSION);
                command.Parameters.AddWithValue("$attr_version_value", version.ToString());

                command.Parameters.AddWithValue("$attr_revision", ATTR_REVISION);
                // The revision is bound as an integer, but the column's TEXT affinity makes SQLite
                // store it as text.
                command.Parameters.AddWithValue("$attr_revision_value", revision);

                command.Parameters.AddWithValue("$attr_user", ATTR_USER);
                command.Parameters.AddWithValue("$attr_user_value", saveOptions.UserName);

                command.Parameters.AddWithValue("$attr_srvuuid", ATTR_SRVUUID);
                // The GUID is stored in its hyphenated "D" form and upper-cased, so stored ids
                // compare the same regardless of the casing of the source.
                command.Parameters.AddWithValue("$attr_srvuuid_value", saveOptions.ServerUuid.ToString("D").ToUpperInvariant());

                command.Parameters.AddWithValue("$attr_hint", ATTR_HINT);
                command.Parameters.AddWithValue("$attr_hint_value", saveOptions.Hint);

                command.Parameters.AddWithValue("$attr_utctime", ATTR_UTCTIME);
                // The "O" format writes a round-trip ISO 8601 timestamp, with a Z suffix because
                // UtcNow is a UTC DateTime.
                command.Parameters.AddWithValue("$attr_utctime_value", DateTime.UtcNow.ToString("O"));

                // The options are stored as compact JSON, which LoadData reads back with
                // JsonConvert.
                var middlewareOptionsJson = JsonConvert.SerializeObject(middlewareOptions, Formatting.None);
                command.Parameters.AddWithValue("$attr_options", MiddlewareOptionsAttribute);
                command.Parameters.AddWithValue("$attr_options_value", middlewareOptionsJson);
                command.ExecuteNonQuery();
            }
        }

        #endregion DATABASE

        #region SAVE

        /// <summary>
        /// Creates a delta copy of the current data configuration. After this operation
        /// a user have to check data integrity manually. Data within memory isn't to be affected.
        /// </summary>
        /// <param name="saveOptions">save options</param>
        public void SaveData(MonSaveDataOptions saveOptions)
        {
            if (saveOptions == null)
                throw new ArgumentNullException(nameof(saveOptions));

            // Only ReplaceOrCreateSchema may create the file. Otherwise ReadWrite mode makes Open
            // fail when the file does not exist.
            var mode = saveOptions.ReplaceOrCreateSchema ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite;
            using (var connection = GetConnection(mode))
            {
                connection.Open();
                SetupPragmas(connection);

                // Schema replacement, every buffer and the info rows are committed together. An
                // exception before Commit leaves the transaction uncommitted, so disposing it
                // rolls everything back.
                using (var transaction = connection.BeginTransaction())
                {
                    // Rewrite also drops and recreates the whole schema, and SaveBuffer then
                    // writes every section of every non-empty buffer.
                    if (saveOptions.ReplaceOrCreateSchema || saveOptions.Rewrite)
                    {
                        DropSchema(connection);
                        CreateSchema(connection);
                    }

                    foreach (var bufferGroup in _buffers)
                    {
                        var bufferType = bufferGroup.Key;
                        var buffer = bufferGroup.Value;
                        SaveBuffer(saveOptions, connection, bufferType, buffer);
                    }
                    SaveInfoPrivate(connection, saveOptions, _version, _revision, _options);
                    
                    transaction.Commit();
                }
            }

            // Buffers are marked Unchanged only after the commit succeeds. If saving throws, their
            // states stay as they were, so the next save writes the same changes again.
            _buffers.Values.ForEach(b => b.AsUnchanged());
        }

        #endregion SAVE

        #region LOAD

        /// <summary>
        /// Appends one rewound MemoryStream per row to the caller's list. It reads a single section
        /// when sectionIndex is given, or every section in ascending index order otherwise. An
        /// empty table or a missing index adds nothing.
        /// </summary>
        private void LoadSingleOrMultipleSections(List<Stream> streams,
            SqliteConnection connection, string tableName, int? sectionIndex)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandTimeout = DefaultCommandTimeout;
                string sql;
                if (sectionIndex.HasValue)
                {
                    sql = string.Format(@"SELECT section_index, json_data FROM {0} WHERE section_index = $section_index", tableName);
                }
                else
                {
                    sql = string.Format(@"SELECT section_index, json_data FROM {0} ORDER BY section_index ASC", tableName);
                }
                command.CommandText = sql;
                if (sectionIndex.HasValue)
                {
                    command.Parameters.AddWithValue("$section_index", sectionIndex);
                }
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var memoryStream = new MemoryStream();
                        // Column 1 is json_data, copied fully into memory so the stream outlives
                        // the reader and the connection.
                        using (var blobStream = reader.GetStream(1))
                        {
                            blobStream.CopyTo(memoryStream);
                        }
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        streams.Add(memoryStream);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the version row is missing, is not a string, is blank or does not
        /// parse as a Version. A missing info table makes the query itself throw, which is why
        /// IsSchemaExist checks for the table first.
        /// </summary>
        private Version GetDataVersionInternal(SqliteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandTimeout = DefaultCommandTimeout;
                var sql = string.Format(@"SELECT ""attribute_value"" FROM ""{0}""
WHERE ""attribute_name"" = ""{1}""",
                    INFO_TABLE_NAME, ATTR_VERSION);
                command.CommandText = sql;
                if (!(command.ExecuteScalar() is string strVersion) ||
                    string.IsNullOrWhiteSpace(strVersion) ||
                    !Version.TryParse(strVersion, out var version))
                    return null;

                return version;
            }
        }

        public bool IsSchemaExist()
        {
            if (!File.Exists(Path.Combine(_workingDirectory, DefaultFilePath))) return false;
            using (var connection = GetConnection(SqliteOpenMode.ReadWrite))
            {
                connection.Open();
                SetupPragmas(connection);

                using (var command = connection.CreateCommand())
                {
                    command.CommandTimeout = DefaultCommandTimeout;
                    var sql = $@"SELECT name FROM sqlite_master 
WHERE type=""table"" AND name=""{INFO_TABLE_NAME}""";
                    command.CommandText = sql;
                    // The table name is compared case-insensitively, matching SQLite's
                    // case-insensitive table names.
                    if (!string.Equals(command.ExecuteScalar() as string, INFO_TABLE_NAME, StringComparison.OrdinalIgnoreCase))
                        return false;
                }

                return GetDataVersionInternal(connection) != null;
            }
        }

        /// <summary>
        /// Creates a copy of the data file at the directory where the original file locates
        /// </summary>
        /// <param name="srcFileName">the source (original) file name</param>
        /// <param name="dstFileName">the destination file name</param>
        public void CreateDataBackup(string srcFileName, string dstFileName)
        {
            // Both names are placed under the data folder and then resolved against the working
            // directory in GetConnection, so the copy lands beside the source file.
            var srcFileFullPath = Path.Combine(DatabaseFolderName, srcFileName);
            var dstFileFullPath = Path.Combine(DatabaseFolderName, dstFileName);

            using (var srcConnection = GetConnection(SqliteOpenMode.ReadWriteCreate, srcFileFullPath))
            {
                srcConnection.Open();
                SetupPragmas(srcConnection);

                using (var dstConnection = GetConnection(SqliteOpenMode.ReadWriteCreate, dstFileFullPath))
                {
                    dstConnection.Open();
                    SetupPragmas(srcConnection);
                    // SQLite's online backup copies every page of the source "main" database into
                    // the destination's "main", replacing whatever the destination held.
                    srcConnection.BackupDatabase(dstConnection, "main", "main");
                }
            }
        }

        /// <summary>
        /// Creates a copy of the current data file at the directory where the data file locates.
        /// </summary>
        /// <param name="dstFileName">new file name</param>
        /// <seealso cref="CreateDataBackup(string,string)"/>
        public void CreateDataBackup(string dstFileName)
        {
            // Uses the standard data file as the source.
            CreateDataBackup(DatabaseFileName, dstFileName);
        }

        /// <summary>
        /// Frees up the unused space of the current data file.
        /// </summary>
        public void Vacuum()
        {
            // VACUUM rebuilds the whole file and cannot run inside a transaction, so none is
            // opened here. The command keeps the provider's default timeout.
            using (var connection = GetConnection(SqliteOpenMode.ReadWrite))
            {
                connection.Open();
                SetupPragmas(connection);
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "VACUUM;";
                    command.ExecuteNonQuery();
                }
            }
        }

        public void SaveConfiguration(Guid serverUuid, JObject config)
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config));

            if (config == null) throw new ArgumentNullException(nameof(config));
            // The config must hold an "ot" object with one entry per MonBufferType name, each with
            // a "buffer" array, plus an optional "options" entry. A missing or differently typed
            // entry throws on these casts once the transaction has started, and the transaction is
            // rolled back on dispose.
            var optionsObject = (JObject)config["ot"];
            using (var connection = GetConnection(SqliteOpenMode.ReadWrite))
            {
                connection.Open();
                SetupPragmas(connection);

                using (var transaction = connection.BeginTransaction())
                {
                    // The stored data is replaced entirely in one transaction, while the in-memory
                    // buffers of this instance are left untouched.
                    DropSchema(connection);
                    CreateSchema(connection);
                    foreach (MonBufferType bufferType in Enum.GetValues(typeof(MonBufferType)))
                    {
                        var jsonArray = (JArray)((JObject)optionsObject[bufferType.ToString()])["buffer"];
                        var tableName = BufferTableNames[bufferType];
                        var index = 0;
                        foreach (var jsonObj in jsonArray)
                        {
                            // Indices are assigned by array position, so the sections are
                            // renumbered 0, 1, 2 and so on. For example, a three-element array
                            // becomes rows 0, 1 and 2, whatever indices they had before.
                            SaveJsonSection(connection, tableName, index, jsonObj);
                            index++;
                        }
                    }

                    // Calculate actual middleware options
                    MonSqliteMiddlewareOptions middlewareOptions = MonSqliteMiddlewareOptions.CreateLegacyDefault();
                    // Without an options entry, the legacy defaults are stored. An entry that does
                    // not deserialize throws, keeping only the inner exception's message.
                    if (optionsObject[MiddlewareOptionsAttribute] != null)
                    {
                        try
                        {
                            middlewareOptions = optionsObject[MiddlewareOptionsAttribute].ToObject<MonSqliteMiddlewareOptions>();
                        }
                        catch (Exception e)
                        {
                            throw new InvalidOperationException("Can't deserialize middleware options. " + e.Message);
                        }
                    }

                    // The info table receives this instance's latest version and revision, not
                    // values read from the uploaded config.
                    SaveInfoPrivate(connection, MonSaveDataOptions.Upload(serverUuid),
                        _version, _revision, middlewareOptions);

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Requires a parsable version and then reads every buffer table fully into memory before
        /// building the configuration stream. The options embedded in that stream come from this
        /// instance's _options through ToConfigurationInternal, while the options returned
        /// separately are those deserialized from the info table.
        /// </summary>
        public MonLoadDataResult LoadData()
        {
            using (var connection = GetConnection(SqliteOpenMode.ReadWrite))
            {
                connection.Open();
                SetupPragmas(connection);

                var dataVersion = GetDataVersionInternal(connection);
                if (dataVersion == null)
                {
                    // The check runs before any table is read, so unversioned data is never
                    // returned.
                    throw new InvalidOperationException("Undefined version of the data");
                }

                var data = new Dictionary<MonBufferType, IList<Stream>>();

                foreach (var pair in BufferTableNames)
                {
                    var bufferType = pair.Key;
                    var tableName = pair.Value;
                    var streams = new List<Stream>();
                    LoadSingleOrMultipleSections(streams, connection, tableName, null);
                    data.Add(bufferType, streams);
                }

                MonSqliteMiddlewareOptions middlewareOptions;
                using (var command = connection.CreateCommand())
                {
                    command.CommandTimeout = DefaultCommandTimeout;
                    var sql = string.Format(@"SELECT ""attribute_value"" FROM ""{0}""
WHERE ""attribute_name"" = ""{1}""",
                        INFO_TABLE_NAME, MiddlewareOptionsAttribute);
                    command.CommandText = sql;

                    var serializedMiddlewareOptions = command.ExecuteScalar() as string;
                    middlewareOptions = JsonConvert.DeserializeObject<MonSqliteMiddlewareOptions>(serializedMiddlewareOptions);
                }

                var stream = ToConfigurationInternal(data);
                return new MonLoadDataResult(dataVersion, stream, middlewareOptions);
            }
        }

        /// <summary>
        /// Creates a temporary instance with default options only to reuse its connection helpers,
        /// and never builds its buffers. The sections are read into memory before the connection
        /// closes, then combined into one array named after the buffer type.
        /// </summary>
        public static Stream LoadSections(string workingDirectory, MonBufferType type)
        {
            var streams = new List<Stream>();
            using (var middleware = new MonSQLiteMiddleware(workingDirectory, MonSqliteMiddlewareOptions.CreateDefault()))
            {
                using (var connection = middleware.GetConnection(SqliteOpenMode.ReadWrite))
                {
                    connection.Open();
                    middleware.SetupPragmas(connection);

                    var tableName = BufferTableNames[type];
                    middleware.LoadSingleOrMultipleSections(streams, connection, tableName, null);
                }
            }
            return MonJsonUtils.CombineArray(streams, type.ToString());
        }

        /// <summary>
        /// Returns null when the version row is absent or does not parse. A missing info table
        /// throws instead.
        /// </summary>
        public static Version GetDataVersion(string workingDirectory)
        {
            using (var middleware = new MonSQLiteMiddleware(workingDirectory, MonSqliteMiddlewareOptions.CreateDefault()))
            {
                using (var connection = middleware.GetConnection(SqliteOpenMode.ReadWrite))
                {
                    connection.Open();
                    middleware.SetupPragmas(connection);
                    return middleware.GetDataVersionInternal(connection);
                }
            }
        }

        /// <summary>
        /// Resets the admin password only while the server is not running. Holding the server's
        /// named mutex proves that, and it is checked without waiting. The stored data must be
        /// exactly at the migrator's latest version. The admin is looked up only in security
        /// section 0, given a fresh salt and the hash of an empty password, and section 0 is
        /// written back in the same transaction.
        /// </summary>
        public static void ResetAdminPassword(string workingDirectory)
        {
            var globalMutex = new Mutex(false, MonServer.MUTEX_NAME);
            // A zero timeout makes WaitOne return false immediately when another process holds the
            // mutex, rather than blocking.
            var accessGranted = globalMutex.WaitOne(TimeSpan.Zero);
            if (!accessGranted) throw new InvalidOperationException("The server is running. Please stop the server and restart the utility.");

            try
            {
                using (var middleware = new MonSQLiteMiddleware(workingDirectory, MonSqliteMiddlewareOptions.CreateDefault()))
                {
                    using (var connection = middleware.GetConnection(SqliteOpenMode.ReadWrite))
                    {
                        connection.Open();
                        middleware.SetupPragmas(connection);
                        using (var transaction = connection.BeginTransaction())
                        {
                            var loadedVersion = middleware.GetDataVersionInternal(connection);
                            if (loadedVersion < MonDataMigrator.LastVersion)
                            {
                                throw new NotSupportedException(
                                    $"Unsupported data schema version. " +
                                    $"Please update data to version {MonDataMigrator.LastVersion}.");
                            }
                            if (loadedVersion > MonDataMigrator.LastVersion)
                            {
                                throw new NotSupportedException(
                                    $"Unsupported data schema version. " +
                                    $"Please update software to version {MonDataMigrator.LastVersion}.");
                            }

                            var tableName = BufferTableNames[MonBufferType.Security];
                            var list = new List<Stream>();
                            // Only section 0 of the security table is read, so the admin user must
                            // be stored in the first security section.
                            middleware.LoadSingleOrMultipleSections(list, connection, tableName, 0);
                            var rootObj = MonJsonUtils.ToJContainer<JObject>(list.FirstOrDefault());

                            if (rootObj == null)
                                throw new InvalidOperationException("User's list is empty");

                            var adminObj = MonDataMigrator.GetAdminUser(rootObj);
                            if (adminObj == null)
                                throw new InvalidOperationException("Admin user not found");

                            // The new salt replaces any existing one, or is added when the
                            // property is missing, so the hash below always matches the stored
                            // salt.
                            var salt = MonUser.CreateSalt();
                            if (!adminObj.ContainsKey("Salt"))
                                adminObj.Add("Salt", new JValue(salt));
                            else adminObj["Salt"].Replace(new JValue(salt));

                            // First throws if the admin object has no PasswordHash property, which
                            // aborts the uncommitted transaction.
                            var passwordHashProperty = adminObj.Children<JProperty>().First(x => x.Name == "PasswordHash");
                            var hash = MonRuntimeUser.GetPasswordHash(string.Empty, salt);
                            passwordHashProperty.Value = JToken.FromObject(hash);

                            // Section 0 is upserted in place, and other security sections are left
                            // unchanged.
                            middleware.SaveJsonSection(connection, tableName, 0, rootObj);

                            transaction.Commit();
                        }
                    }
                }
            }
            finally
            {
                // The mutex is released only on this path, after WaitOne succeeded, so
                // ReleaseMutex always runs on a mutex this thread owns.
                globalMutex.ReleaseMutex();
            }
        }

        #endregion LOAD

        #region IDisposable Support

        /// <summary>
        /// Disposes only the buffers that exist. The null-conditional call is needed because
        /// buffers stay null until Build or Restore, as in the temporary instances of the static
        /// helpers. No connection is held between calls, so there is nothing to close here.
        /// </summary>
        public void Dispose()
        {
            foreach (var buffer in _buffers.Values)
            {
                buffer?.Dispose();
            }
        }

        #endregion IDisposable Support
    }
}
