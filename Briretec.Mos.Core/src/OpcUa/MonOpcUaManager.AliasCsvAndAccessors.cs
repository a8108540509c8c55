/*
 * Holds the OPC UA manager's settings storage and moves its alias table in and out of CSV text.
 * The backing properties carry MonAspectSettings attributes, and the private Get/Set pairs read
 * and write these values directly. ImportAliasCsv parses comma-separated text in invariant
 * culture. For each record it finds the alias with that numeric ID, or creates one, and then
 * overwrites the alias's fields. ExportAliasesCsv turns the manager's Aliases into the same record
 * type and writes them with every field quoted, in a form the import can read back. The import
 * only adds or updates aliases and never removes ones that are absent from the text.
 */
using CsvHelper;
using CsvHelper.Configuration;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
namespace Briretec.Mos.Core.OpcUa
{
    public sealed partial class MonOpcUaManager : MonManagerBase<IMonRuntimeOpcUaManager, MonOpcUaManagerPrototype>
    {
        /// <summary>
        /// Each backing property names the public property it serves through nameof, so renaming
        /// that property keeps the attribute in step at compile time.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(IsTcpEnabled) })]
        private bool _isTcpEnabled { get; set; }

        [MonAspectSettings(RelatedProperties = new[] { nameof(AllowAnonymousLogin) })]
        private bool _allowAnonymousLogin { get; set; }

        [MonAspectSettings(RelatedProperties = new[] { nameof(TcpPort) })]
        private ushort _tcpPort { get; set; }

        /// <summary>
        /// Unlike the other backing properties here, this one is internal, names no related
        /// property and sets SkipWarning instead.
        /// </summary>
        [MonAspectSettings(SkipWarning = true)]
        internal Guid _restartToken { get; set; }

        [MonAspectSettings(RelatedProperties = new[] { nameof(MaxNotificationQueueSize) })]
        private int _maxNotificationQueueSize { get; set; }

        [MonAspectSettings(RelatedProperties = new[] { nameof(MaxMessageQueueSize) })]
        private int _maxMessageQueueSize { get; set; }

        [MonAspectSettings(RelatedProperties = new[] { nameof(MaxNotificationsPerPublish) })]
        private int _maxNotificationsPerPublish { get; set; }

        [MonAspectSettings(RelatedProperties = new[] { nameof(MinSessionTimeout) })]
        private int _minSessionTimeout { get; set; }

        [MonAspectSettings(RelatedProperties = new[] { nameof(MaxSessionTimeout) })]
        private int _maxSessionTimeout { get; set; }

        #region Import/Export

        /// <summary>
        /// Tagged with the UpdateSettings permission and open to callers. Rows are applied one at a
        /// time in file order as they are parsed.
        /// </summary>
        [MonPermission(Permissions.MonOpcUaPermissions.UpdateSettings)]
        [DisplayName("Import alias to CSV")]
        [MonCallerAccess]
        public void ImportAliasCsv(string text)
        {
            // Null is rejected up front. An empty string reaches the reader, yields no records and
            // so changes nothing.
            if (text == null)
                throw new ArgumentNullException(nameof(text));
            
            // Invariant culture parses numbers such as the ID and namespace index the same way on
            // every machine locale, matching the export settings. CsvHelper expects a header row
            // by default, so columns are matched to the record's property names.
            var csvConf = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = ","
            };

            using (var reader = new StringReader(text))
            {
                // Passing false lets disposing the CsvReader also dispose the StringReader, which
                // the outer using disposes as well.
                using (var csvReader = new CsvReader(reader, csvConf, false))
                {
                    // GetRecords is lazy, so rows are parsed only as the loop advances and the
                    // loop must stay inside both using blocks. A malformed row throws only when it
                    // is reached, after the earlier rows have already been written to their
                    // aliases.
                    var aliasRecords = csvReader.GetRecords<MonCsvOpcUaAlias>();

                    foreach (var alias in aliasRecords)
                    {
                        // The ID column is the key: a row matching an existing alias updates it,
                        // otherwise a new alias with that number is created, and every row creates
                        // one if the collection is null. For example, rows with IDs 3 and 9
                        // against a collection holding only 3 update alias 3 and create alias 9.
                        var id = new MonNumericId(alias.ID);
                        var aliasObj = _aliasCollection?.GetItemById(id) ?? CreateAlias(new MonNumericId(alias.ID));

                        // All four fields are overwritten from the record, so a blank cell
                        // replaces the stored value instead of keeping it; each is set as the
                        // replay of a property update, so the change is recorded.
                        MonPropertyCallerInfo.Set(aliasObj, nameof(aliasObj.NamespaceIndex), alias.NamespaceIndex);
                        MonPropertyCallerInfo.Set(aliasObj, nameof(aliasObj.Replacement), alias.Replacement);
                        MonPropertyCallerInfo.Set(aliasObj, nameof(aliasObj.Pattern), alias.Pattern);
                        MonPropertyCallerInfo.Set(aliasObj, nameof(aliasObj.Type), alias.Type);
                    }
                }
            }
        }

        /// <summary>
        /// Static, so it takes the manager explicitly. It returns the filled StringBuilder, and
        /// ToString gives the CSV text.
        /// </summary>
        public static StringBuilder ExportAliasesCsv(MonOpcUaManager manager)
        {
            var aliasList = new List<MonCsvOpcUaAlias>();

            // The ID is exported as its plain number, the same value the import wraps back in a
            // MonNumericId, so an export re-imported updates the same aliases.
            foreach (var alias in manager.Aliases)
            {
                var item = new MonCsvOpcUaAlias
                {
                    ID = alias.ID.Number,
                    NamespaceIndex = alias.NamespaceIndex,
                    Replacement = alias.Replacement,
                    Pattern = alias.Pattern,
                    Type = alias.Type
                };

                aliasList.Add(item);
            }

            var sb = new StringBuilder();
            // Uses the same delimiter and culture as the import, so the output can be read back.
            // ShouldQuote returning true wraps every field in quotes, so a comma or quote inside
            // Pattern or Replacement stays within one cell.
            var csvConf = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = ",",
                ShouldQuote = (args) => { return true; }
            };

            using (var writer = new StringWriter(sb))
            {
                // WriteRecords writes a header row from the record's property names, then one row
                // per alias. Disposing the writers flushes everything into sb before it is
                // returned.
                using (var csv = new CsvWriter(writer, csvConf, false))
                {
                    csv.WriteRecords(aliasList);
                }
            }

            return sb;
        }

        #endregion

        /// <summary>
        /// The accessors below read and write their backing values directly, with no validation or
        /// conversion. Paired minimum and maximum settings, such as the session timeouts, are
        /// stored separately, so setting one never adjusts the other.
        /// </summary>
        private bool GetIsTcpEnabled()
        {
            return _isTcpEnabled;
        }

        private void SetIsTcpEnabled(bool value)
        {
            _isTcpEnabled = value;
        }

        private bool GetAllowAnonymousLogin()
        {
            return _allowAnonymousLogin;
        }

        private void SetAllowAnonymousLogin(bool value)
        {
            _allowAnonymousLogin = value;
        }

        /// <summary>
        /// As a ushort, the port is limited by its type to 0 through 65535, so a larger number
        /// cannot reach this setter.
        /// </summary>
        private ushort GetTcpPort()
        {
            return _tcpPort;
        }

        private void SetTcpPort(ushort value)
        {
            _tcpPort = value;
        }

        private string GetTcpEndpointUrl()
        {
            return _tcpEndpointUrl;
        }

        /// <summary>
        /// The URL is stored exactly as given, with no check of its format.
        /// </summary>
        private void SetTcpEndpointUrl(string value)
        {
            _tcpEndpointUrl = value;
        }

        private int GetMaxNotificationQueueSize()
        {
            return _maxNotificationQueueSize;
        }

        private void SetMaxNotificationQueueSize(int value)
        {
            _maxNotificationQueueSize = value;
        }

        private int GetMaxMessageQueueSize()
        {
            return _maxMessageQueueSize;
        }

        private void SetMaxMessageQueueSize(int value)
        {
            _maxMessageQueueSize = value;
        }

        private int GetMaxNotificationsPerPublish()
        {
            return _maxNotificationsPerPublish;
        }

        private void SetMaxNotificationsPerPublish(int value)
        {
            _maxNotificationsPerPublish = value;
        }

        private int GetMinSessionTimeout()
        {
            return _minSessionTimeout;
        }

        private void SetMinSessionTimeout(int value)
        {
            _minSessionTimeout = value;
        }

        private int GetMaxSessionTimeout()
        {
            return _maxSessionTimeout;
        }

        private void SetMaxSessionTimeout(int value)
        {
            _maxSessionTimeout = value;
        }

        private int GetMaxSessionCount()
        {
            return _maxSessionCount;
        }

        private void SetMaxSessionCount(int value)
        {
            _maxSessionCount = value;
        }

        private bool GetBrowseTagProperties()
        {
            return _browseTagProperties;
        }

        private void SetBrowseTagProperties(bool value)
        {
            _browseTagProperties = value;
        }

        private bool GetBrowseTagGroupProperties()
        {
            return _browseTagGroupProperties;
        }

        private void SetBrowseTagGroupProperties(bool value)
        {
            _browseTagGroupProperties = value;
        }

        private int GetChannelLifetime()
        {
            return _channelLifetime;
        }

        private void SetChannelLifetime(int value)
        {
            _channelLifetime = value;
        }

        private int GetOperationTimeout()
        {
            return _operationTimeout;
        }

        private void SetOperationTimeout(int value)
        {
            _operationTimeout = value;
        }

        private int GetMaxStringLength()
        {
            return _maxStringLength;
        }

        private void SetMaxStringLength(int value)
        {
            _maxStringLength = value;
        }

        private int GetMaxByteStringLength()
        {
            return _maxByteStringLength;
        }

        private void SetMaxByteStringLength(int value)
        {
            _maxByteStringLength = value;
        }

        private int GetMaxArrayLength()
        {
            return _maxArrayLength;
        }

        private void SetMaxArrayLength(int value)
        {
            _maxArrayLength = value;
        }

        private int GetMaxMessageSize()
        {
            return _maxMessageSize;
        }

        private void SetMaxMessageSize(int value)
        {
            _maxMessageSize = value;
        }

        private int GetMaxBufferSize()
        {
            return _maxBufferSize;
        }

        private void SetMaxBufferSize(int value)
        {
            _maxBufferSize = value;
        }

        private int GetSecurityTokenLifetime()
        {
            return _securityTokenLifetime;
        }

        private void SetSecurityTokenLifetime(int value)
        {
            _securityTokenLifetime = value;
        }

        private MonServerObjectsAccessMode GetServerObjectsAccessMode()
        {
            return _serverObjectsAccessMode;
        }

        private void SetServerObjectsAccessMode(MonServerObjectsAccessMode value)
        {
            _serverObjectsAccessMode = value;
        }

        private bool GetAllowAnonymousServerObjectsAccess()
        {
            return _allowAnonymousServerObjectsAccess;
        }

        private void SetAllowAnonymousServerObjectsAccess(bool value)
        {
            _allowAnonymousServerObjectsAccess = value;
        }

        private bool GetBrowseTimeSeriesProperties()
        {
            return _browseTimeSeriesProperties;
        }

        private void SetBrowseTimeSeriesProperties(bool value)
        {
            _browseTimeSeriesProperties = value;
        }

        private bool GetBrowseTimeSeriesGroupProperties()
        {
            return _browseTimeSeriesGroupProperties;
        }

        private void SetBrowseTimeSeriesGroupProperties(bool value)
        {
            _browseTimeSeriesGroupProperties = value;
        }

        private bool GetBrowseExpressionProperties()
        {
            return _browseExpressionProperties;
        }

        private void SetBrowseExpressionProperties(bool value)
        {
            _browseExpressionProperties = value;
        }

        private bool GetBrowseExpressionGroupProperties()
        {
            return _browseExpressionGroupProperties;
        }

        private void SetBrowseExpressionGroupProperties(bool value)
        {
            _browseExpressionGroupProperties = value;
        }

        private MonX509Bundle GetServerCertificate()
        {
            return _serverCertificate;
        }

        private void SetServerCertificate(MonX509Bundle value)
        {
            _serverCertificate = value;
        }

        private int GetMaxBrowseContinuationPoints()
        {
            return _maxBrowseContinuationPoints;
        }

        private void SetMaxBrowseContinuationPoints(int value)
        {
            _maxBrowseContinuationPoints = value;
        }

        private int GetMinSubscriptionLifetime()
        {
            return _minSubscriptionLifetime;
        }
        
        private void SetMinSubscriptionLifetime(int value)
        {
            _minSubscriptionLifetime = value;
        }

        private int GetMaxSubscriptionLifetime()
        {
            return _maxSubscriptionLifetime;
        }
        
        private void SetMaxSubscriptionLifetime(int value)
        {
            _maxSubscriptionLifetime = value;
        }

        private int GetMinPublishingInterval()
        {
            return _minPublishingInterval;
        }
        
        private void SetMinPublishingInterval(int value)
        {
            _minPublishingInterval = value;
        }

        private int GetMaxPublishingInterval()
        {
            return _maxPublishingInterval;
        }
        
        private void SetMaxPublishingInterval(int value)
        {
            _maxPublishingInterval = value;
        }

        private int GetMinSamplingInterval()
        {
            return _minSamplingInterval;
        }
        
        private void SetMinSamplingInterval(int value)
        {
            _minSamplingInterval = value;
        }

        private bool GetAutoAddClientCertificate()
        {
            return _autoAddClientCertificate;
        }

        private void SetAutoAddClientCertificate(bool value)
        {
            _autoAddClientCertificate = value;
        }

        private MonSslVerificationMode GetClientCertificateVerificationMode()
        {
            return _clientCertificateVerificationMode;
        }

        private void SetClientCertificateVerificationMode(MonSslVerificationMode value)
        {
            _clientCertificateVerificationMode = value;
        }

        /// <summary>
        /// The alias mode and maximum execution time sit beside the alias table that the CSV
        /// methods fill, but neither the import nor the export reads or writes them.
        /// </summary>
        private MonOpcUaAliasMode GetAliasMode()
        {
            return _aliasMode;
        }

        private void SetAliasMode(MonOpcUaAliasMode value)
        {
            _aliasMode = value;
        }

        private int GetAliasMaxExecutionTime()
        {
            return _aliasMaxExecutionTime;
        }

        private void SetAliasMaxExecutionTime(int value)
        {
            _aliasMaxExecutionTime = value;
        }

        private int GetMaxSubscriptionCount()
        {
            return _maxSubscriptionCount;
        }

        private void SetMaxSubscriptionCount(int value)
        {
            _maxSubscriptionCount = value;
        }

        private int GetMaxHistoryContinuationPoints()
        {
            return _maxHistoryContinuationPoints;
        }

        private void SetMaxHistoryContinuationPoints(int value)
        {
            _maxHistoryContinuationPoints = value;
        }

        /// <summary>
        /// The history processing interval and time domain are held as long, unlike the int limits
        /// around them, so their values can go beyond the int range.
        /// </summary>
        private long GetMinHistoryProcessingInterval()
        {
            return _minHistoryProcessingInterval;
        }

        private void SetMinHistoryProcessingInterval(long value)
        {
            _minHistoryProcessingInterval = value;
        }

        private long GetMaxHistoryTimeDomain()
        {
            return _maxHistoryTimeDomain;
        }

        private void SetMaxHistoryTimeDomain(long value)
        {
            _maxHistoryTimeDomain = value;
        }
    }
}
