using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.ServerManagement.Runtime
{
    /// <summary>
    /// <para><i>en:</i> Provides a runtime instance of a specified <see cref="MonRuntimeServerManager"/>.</para>
    /// <para><i>de:</i> Stellt eine Laufzeit Instanz einer spezifizierten <see cref="MonRuntimeServerManager"/> zur Verfügung.</para>
    /// </summary>
    public sealed class MonRuntimeServerManager : MonRuntimeManager<MonServerManager, MonManagerPrototype<MonServerManager>, MonRuntimeServerManagerInfo>
    {
        #region Privates
        /// <summary>
        /// The device id and its two error fields are set together in InitializeInstanceCore. The
        /// counters are set in FinalActionCore, and the start data in RunCore.
        /// </summary>
        string _deviceId;
        bool _deviceIdError;
        int _numberOfTags;
        int _numberOfDevices;
        int _numberOfTimeSeries;
        int _numberOfExpressions;
        int _numberOfStores;
        DateTime _startingTime;
        Version _serverVersion;
        string _deviceIdErrorMessage;
        string _serverUrl;
        bool _compressionEnabled;
        #endregion

        #region Constructors

        /// <summary>
        /// <para><i>en:</i> Initializes a new instance of the <see cref="MonRuntimeServerManager" />.</para>
        /// <para><i>de:</i> Initialisiert eine neue instance <see cref="MonRuntimeServerManager" /></para>
        /// </summary>
        /// <param name="creator">
        /// <para><i>en:</i> The creator that created this instance.</para>
        /// <para><i>de:</i> Der Architekt, der diese Instanz erstellt.</para>
        /// </param>
        internal MonRuntimeServerManager([NotNull] MonServerManager creator) : base(creator)
        {
        }

        #endregion

        #region Overrides of MonRuntimeAwareObject<MonServerManager,MonManagerPrototype<MonServerManager>,MonRuntimeManagerInfo>

        /// <summary>
        /// <para><i>en:</i> Initializes this instance, calling this method two times in a row has no effect.</para>
        /// <para><i>de:</i> Initialisiert diese instance, die zweimal hintereinander Aufruf dieser Methode hat keine Wirkung.</para>
        /// </summary>
        protected override void InitializeInstanceCore()
        {
            base.InitializeInstanceCore();

            // Compute the device ID of this computer.
            try
            {
                // Reading the device id may throw. The three fields are always set together so
                // that the id, the error flag and the error message stay consistent with each
                // other.
                _deviceId = this.RuntimeContext.LicenseManager.CurrentDeviceId.Hash;
                _deviceIdErrorMessage = null;
                _deviceIdError = false;
            }
            catch (Exception ex)
            {
                // On failure a placeholder text takes the place of the id and the exception
                // message is kept for display, so initialization goes on instead of failing.
                _deviceId = Resources.Text_MonRuntimeServerManager_DeviceId_Undefined;
                _deviceIdErrorMessage = String.Format(Resources.Error_MonRuntimeServerManager_UnableToDefineDeviceId, ex.Message);
                _deviceIdError = true;
            }
        }

        /// <summary>
        /// <para><i>en:</i> Runs this instance, calling this method two times in a row has no effect.</para>
        /// <para><i>de:</i> Führt diese instance aus, die zweimal hintereinander Aufruf dieser Methode hat keine Wirkung.</para>
        /// </summary>
        /// <param name="isStarting">
        /// <para><i>en:</i> If set to <c>true</c> this instance is running for the first time (it is at least transitioning from the <see cref="MonRuntimeState.Dead" /> state), otherwise is <c>false</c>.</para>
        /// <para><i>de:</i> Wenn auf <c>true</c> gesetzt, wird diese Instanz ausgeführt zum ersten Mal (es ist zumindest der Übergang aus dem <see cref="MonRuntimeState.Dead" /> Zustand) ansonsten false.</para>
        /// </param>
        protected override void RunCore(bool isStarting)
        {
            base.RunCore(isStarting);

            var context = (IMonServerContext)this.Context;

            // The start time is taken again on each run, so it reflects the most recent start and
            // not the first one.
            _startingTime = DateTime.UtcNow;
            // The version reported is the assembly version of the concrete context type, not of
            // this assembly.
            _serverVersion = context.GetType().Assembly.GetName().Version;
            _serverUrl = context.ServerUrl;
            _compressionEnabled = context.CompressionEnabled;
            
        }

        /// <summary>
        /// <para><i>en:</i> Gets the known information.</para>
        /// <para><i>de:</i> Ruft die Informationen kennen.</para>
        /// </summary>
        /// <returns>
        /// <para><i>en:</i> Information about this instance.</para>
        /// <para><i>de:</i> Informationen zu dieser Instanz.</para>
        /// </returns>
        protected override MonRuntimeServerManagerInfo GetKnownInfo()
        {
            // One info entry is built per licence file, in the order the licence manager returns
            // them.
            var licenses = new List<MonLicenseInfo>();
            foreach (var licenseFile in this.RuntimeContext.LicenseManager.Licenses)
            {
                var description = new List<string>();

                // A licence without a HASP id is labelled "SL"; one with an id is labelled "HL"
                // with the id appended, for example "HL (ID: 42)".
                if (licenseFile.HaspId == null)
                    description.Add("SL");
                else
                    description.Add("HL (ID: " + licenseFile.HaspId + ")");

                // The expiry date is printed only for licences that are not perpetual.
                description.Add(licenseFile.IsPerpetual ? "perpetual" : $"trial (expires {licenseFile.ExpirationUtc:yyyy-MM-dd})");

                // Every rule becomes one line that shows its feature key and its constraints.
                description.AddRange(licenseFile.Rules.Select(x => $"<Feature = {x.Key}, Constraints = [{x.Value}]>"));

                // The "F" format prints the flag names separated by commas, for example "A, B",
                // and not the raw number.
                description.Add($"Flags = {licenseFile.Flags:F}");

                var tmp = new MonLicenseInfo(
                    licenseFile.Category,
                    licenseFile.Product,
                    licenseFile.ActivationDate,
                    licenseFile.ActivationId,
                    licenseFile.DeviceId,
                    licenseFile.Customer,
                    licenseFile.Email,
                    licenseFile.EndOfSupport,
                    description.ToArray());

                licenses.Add(tmp);
            }

            // The version is read through the property, which returns the same field. Values that
            // RunCore has not yet set stay at their defaults.
            return new MonRuntimeServerManagerInfo(_startingTime, ServerVersion, _serverUrl, _compressionEnabled, _deviceId, _deviceIdError, _deviceIdErrorMessage, licenses.ToArray());
        }
        #endregion

        #region Overrides of MonRuntimeAwareObject<MonServerManager,MonManagerPrototype<MonServerManager>>

        /// <summary>
        /// <para><i>en:</i> Gets the <see cref="MonRuntimeActionPriority"/> at which <see cref="IMonRuntimeObject.FinalAction"/> is called relative the actions used by the other manager instances.</para>
        /// <para><i>de:</i> Ruft den <see cref="MonRuntimeActionPriority"/> ab, bei dem <see cref="IMonRuntimeObject.FinalAction"/> aufgerufen wird, bezogen auf die Aktionen, die von den anderen Manager-Instanzen verwendet werden.</para>
        /// </summary>
        public override MonRuntimeActionPriority FinalActionPriority => MonRuntimeActionPriority.PostAction;

        /// <summary>
        /// <para><i>en:</i> Calls the final action core.</para>
        /// <para><i>de:</i> Ruft die endgültige action core.</para>
        /// </summary>
        protected override void FinalActionCore()
        {
            // This runs at post-action priority, after the actions of the other managers, so the
            // trees it counts are already complete.
            base.FinalActionCore();

            // The counts are gathered in locals and assigned only at the end, so readers never see
            // partial totals in the middle of a walk.
            int tmpTagsCount = 0;
            int tmpDeviceCount = 0;
            int tmpTimeSeriesCount = 0;
            int tmpExpressionCount = 0;
            int tmpStoreCount = 0;


            // Select is used only to visit each manager; ToArray forces the lazy query to run, and
            // the true values it collects are thrown away. Without ToArray nothing would be
            // counted.
            new IMonRuntimeHierarchy[]
                    {
                        this.RuntimeContext.TagManager,
                        this.RuntimeContext.DeviceManager,
                        this.RuntimeContext.TimeSeriesManager,
                        this.RuntimeContext.ScriptManager,
                        this.RuntimeContext.StoreManager
                    }.Select
                            (y =>
                             {
                                 // Every node of each manager tree is visited depth first,
                                 // including the root, and children are reached through
                                 // ChildNodes.
                                 MonTreeUtils.DepthFirstAction
                                         (
                                          MonTreeTraversalOrder.PreOrder,
                                          y,
                                          x => x.ChildNodes<IMonRuntimeHierarchy>(),
                                          x =>
                                          {
                                              // The type tests are tried in order and only the
                                              // first match counts, so a node that matches several
                                              // types adds to only one counter.
                                              if (x is MonRuntimeTag)
                                                  tmpTagsCount++;
                                              else if (x is IMonRuntimeDeviceBase)
                                                  tmpDeviceCount++;
                                              else if (x is MonRuntimeTimeSeries)
                                                  tmpTimeSeriesCount++;
                                              else if (x is IMonRuntimeExpression)
                                                  tmpExpressionCount++;
                                              else if (x is IMonRuntimeStoreProvider)
                                                  tmpStoreCount++;
                                          }
                                         );

                                 return true;
                             }
                            ).ToArray();

            _numberOfTags = tmpTagsCount;
            _numberOfDevices = tmpDeviceCount;
            _numberOfTimeSeries = tmpTimeSeriesCount;
            _numberOfExpressions = tmpExpressionCount;
            _numberOfStores = tmpStoreCount;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// <para><i>en:</i> This property provides a way to get the StartTimeUtc value.</para>
        /// <para><i>de:</i> Diese Eigenschaft bietet ein Möglichkeit um den StartTimeUtc wert holen.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The start time UTC.</para>
        /// <para><i>de:</i> Die start Zeit UTC.</para>
        /// </value>
        public DateTime StartTimeUtc => _startingTime;

        /// <summary>
        /// <para><i>en:</i> This property provides a way to get the CurrentTimeUtc value.</para>
        /// <para><i>de:</i> Diese Eigenschaft bietet ein Möglichkeit um den CurrentTimeUtc wert holen.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The current time UTC.</para>
        /// <para><i>de:</i> Die aktuelle Zeit UTC.</para>
        /// </value>
        public DateTime CurrentTimeUtc => DateTime.UtcNow;

        /// <summary>
        /// <para><i>en:</i> This property provides a way to get the ServerVersion value.</para>
        /// <para><i>de:</i> Diese Eigenschaft bietet ein Möglichkeit um den ServerVersion wert holen.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The version of the server.</para>
        /// <para><i>de:</i> Die version des servers.</para>
        /// </value>
        public Version ServerVersion => _serverVersion;

        /// <summary>
        /// <para><i>en:</i> This property provides a way to get the NumberOfTags value.</para>
        /// <para><i>de:</i> Diese Eigenschaft bietet ein Möglichkeit um den NumberOfTags wert holen.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The number of tags.</para>
        /// <para><i>de:</i> Die Anzahl der Tags.</para>
        /// </value>
        public int NumberOfTags => _numberOfTags;

        /// <summary>
        /// <para><i>en:</i> This property provides a way to get the NumberOfDevices value.</para>
        /// <para><i>de:</i> Diese Eigenschaft bietet ein Möglichkeit um den NumberOfDevices wert holen.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The number of devices.</para>
        /// <para><i>de:</i> Die Anzahl der Geräte.</para>
        /// </value>
        public int NumberOfDevices => _numberOfDevices;

        /// <summary>
        /// <para><i>en:</i> This property provides a way to get the NumberOfTimeSeries value.</para>
        /// <para><i>de:</i> Diese Eigenschaft bietet ein Möglichkeit um den NumberOfTimeSeries wert holen.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The number of time series.</para>
        /// <para><i>de:</i> Die Anzahl der Zeitreihen.</para>
        /// </value>
        public int NumberOfTimeSeries => _numberOfTimeSeries;

        /// <summary>
        /// <para><i>en:</i> This property provides a way to get the NumberOfExpressions value.</para>
        /// <para><i>de:</i> Diese Eigenschaft bietet ein Möglichkeit um den NumberOfExpressions wert holen.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The number of expressions.</para>
        /// <para><i>de:</i> Die Anzahl der ausdrücke.</para>
        /// </value>
        public int NumberOfExpressions => _numberOfExpressions;

        /// <summary>
        /// <para><i>en:</i> This property provides a way to get the NumberOfStores value.</para>
        /// <para><i>de:</i> Diese Eigenschaft bietet ein Möglichkeit um den NumberOfStores wert holen.</para>
        /// </summary>
        /// <value>
        /// <para><i>en:</i> The number of stores.</para>
        /// <para><i>de:</i> Die Anzahl der geschäfte.</para>
        /// </value>
        public int NumberOfStores => _numberOfStores;
        #endregion
    }
}
