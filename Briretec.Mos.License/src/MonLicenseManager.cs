using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Briretec.Common.Utils;
using Briretec.Mos.License.Properties;

namespace Briretec.Mos.License
{
   /// <summary>
   /// Loads the license files of this device and counts the use of each feature against the rules
   /// the licenses give. A feature that no license covers runs on the default rules
   /// (<see cref="MonFeatureRules.CreateDefault"/>): past them its demo period starts.
   /// </summary>
   public sealed class MonLicenseManager : IDisposable
   {
      /// <summary>
      /// The folder of the license files, beside the program.
      /// </summary>
      public const string StoreFolderName = "Licenses";

      /// <summary>
      /// The largest license file accepted, in bytes.
      /// </summary>
      public const int MaxLicenseSize = 64 * MonFileUtils.BYTES_PER_KB;

      /// <summary>
      /// The manager of the running runtime, for <see cref="GetDemoInfo"/>.
      /// </summary>
      private static MonLicenseManager _current;

      private readonly object _sync = new object();
      private readonly string _storeDirectory = Path.Combine(MonFileUtils.EntryDirectory, StoreFolderName);
      private readonly Dictionary<string, MonFeatureStatistics> _statistics = new Dictionary<string, MonFeatureStatistics>();
      private ImmutableDictionary<string, (MonLicenseFile2 License, MonFeatureRules Rules)> _licensedFeatures = ImmutableDictionary<string, (MonLicenseFile2, MonFeatureRules)>.Empty;
      private ImmutableList<MonLicenseFile2> _licenses = ImmutableList<MonLicenseFile2>.Empty;
      private bool _disposed;

      public event EventHandler<MonPrintMessageEventArgs> PrintMessage;

      public MonLicenseManager()
      {
         Interlocked.Exchange(ref _current, this);
      }

      /// <summary>
      /// Milliseconds since the system started. The clock of the demo periods: changing the
      /// computer's time doesn't move it.
      /// </summary>
      public static long UptimeMilliseconds => Environment.TickCount64;

      /// <summary>
      /// The id of this device, or null when <see cref="CollectDeviceInfo"/> could not determine it.
      /// </summary>
      public MonDeviceId CurrentDeviceId { get; private set; }

      /// <summary>
      /// The valid licenses of this device.
      /// </summary>
      public IReadOnlyList<MonLicenseFile2> Licenses => _licenses;

      /// <summary>
      /// The demo state of a feature of the running license manager.
      /// </summary>
      /// <exception cref="InvalidOperationException">No license manager runs.</exception>
      public static MonDemoInfo GetDemoInfo(string feature)
      {
         MonLicenseManager manager = Volatile.Read(ref _current) ?? throw new InvalidOperationException("No license manager is running.");
         return new MonDemoInfo(manager, feature);
      }

      public void RaiseMessage(object sender, MonPrintMessageEventArgs e)
      {
         PrintMessage?.Invoke(sender, e);
      }

      /// <summary>
      /// Determines the id of this device; on failure the id stays null.
      /// </summary>
      public void CollectDeviceInfo()
      {
         try
         {
            CurrentDeviceId = MonHardwareInfo.GetDeviceId();
         }
         catch (Exception ex)
         {
            CurrentDeviceId = null;
            RaiseMessage(this, new MonPrintMessageEventArgs(ex.Message, MonLogEventType.Error));
         }
      }

      /// <summary>
      /// Reads the license files of the store. The valid ones apply; the others are refused and
      /// reported together, each in its own exception, after the valid ones have been applied.
      /// </summary>
      /// <exception cref="AggregateException">One or more license files are not valid.</exception>
      public void RefreshLicenses()
      {
         var licenses = new List<MonLicenseFile2>();
         var errors = new List<Exception>();

         if (Directory.Exists(_storeDirectory))
         {
            foreach (string path in Directory.GetFiles(_storeDirectory, "*" + MonLicenseFile2.FileExtension))
            {
               try
               {
                  licenses.Add(MonLicenseFile2.Parse(ReadLicenseFile(path)).Validate(GetDeviceIds()));
               }
               catch (Exception ex)
               {
                  errors.Add(new InvalidOperationException($"{Path.GetFileName(path)}: {ex.Message}", ex));
               }
            }
         }

         ApplyLicenses(licenses);

         if (errors.Count > 0)
         {
            throw new AggregateException(errors);
         }
      }

      /// <summary>
      /// Validates a license and, when it is valid for this device, writes it to the store and
      /// applies it. A license of the same activation id is replaced.
      /// </summary>
      /// <param name="xml">The text of the license file.</param>
      public void AddToStore(string xml)
      {
         if (xml == null)
         {
            throw new ArgumentNullException(nameof(xml));
         }
         if (Encoding.UTF8.GetByteCount(xml) > MaxLicenseSize)
         {
            throw new ArgumentException(string.Format(Resources.Error_MonLicenseFile_LicenseSizeMustBeLessThanOrEqualTo, MaxLicenseSize), nameof(xml));
         }

         MonLicenseFile2 license = MonLicenseFile2.Parse(xml).Validate(GetDeviceIds());

         Directory.CreateDirectory(_storeDirectory);
         File.WriteAllText(Path.Combine(_storeDirectory, license.ActivationId.Id + MonLicenseFile2.FileExtension), xml);

         lock (_sync)
         {
            ApplyLicenses(_licenses.Where(x => x.ActivationId != license.ActivationId).Append(license).ToList());
         }
         RaiseMessage(this, new MonPrintMessageEventArgs($"The license {license.ActivationId.Id} for '{license.Product}' has been added."));
      }

      /// <summary>
      /// Counts a device of the feature and checks the feature's device rule.
      /// </summary>
      public void IncrementDevices(string feature)
      {
         IncrementAndCheck(feature, MonFeatureRules.DevicesKey);
      }

      /// <summary>
      /// Counts a channel-level device of the feature and checks the feature's channel rule.
      /// </summary>
      public void IncrementChannels(string feature)
      {
         IncrementAndCheck(feature, MonFeatureRules.ChannelsKey);
      }

      /// <summary>
      /// Counts a tag under the feature and checks the feature's tag rule.
      /// </summary>
      public void IncrementTags(string feature)
      {
         IncrementAndCheck(feature, MonFeatureRules.TagsKey);
      }

      /// <summary>
      /// Counts an expression and checks the expression rule of the expressions feature.
      /// </summary>
      public void IncrementExpressions()
      {
         IncrementAndCheck(MonFeatures.Expressions, MonFeatureRules.ExpressionsKey);
      }

      /// <summary>
      /// Counts a time series and checks the time series rule of the historical data feature.
      /// </summary>
      public void IncrementTimeSeries()
      {
         IncrementAndCheck(MonFeatures.HistoricalData, MonFeatureRules.TimeSeriesKey);
      }

      /// <summary>
      /// Checks the rule of <paramref name="key"/> of the feature; a failed rule starts the
      /// feature's demo period.
      /// </summary>
      /// <param name="source">What uses the feature, for the message; may be null.</param>
      public void CheckAvailability(string feature, string key, string source)
      {
         GetStatistics(feature).CheckAvailability(key, source);
      }

      /// <exception cref="Errors.MonDemoPeriodExpiredException">The demo or trial period of the feature has expired.</exception>
      public void ThrowWhenExpired(string feature)
      {
         GetStatistics(feature).ThrowWhenExpired();
      }

      public bool IsExpired(string feature)
      {
         return GetStatistics(feature).IsExpired;
      }

      public void Dispose()
      {
         lock (_sync)
         {
            _disposed = true;
            foreach (MonFeatureStatistics statistics in _statistics.Values)
            {
               statistics.Dispose();
            }
            _statistics.Clear();
         }
         Interlocked.CompareExchange(ref _current, null, this);
      }

      /// <summary>
      /// Starts the demo period of a feature that no license covers by checking a key of it.
      /// </summary>
      /// <returns>True when this call started the demo period.</returns>
      internal bool StartDemoIfNotLicensed(string feature, string key)
      {
         if (_licensedFeatures.ContainsKey(feature))
         {
            return false;
         }

         MonFeatureStatistics statistics = GetStatistics(feature);
         lock (statistics)
         {
            bool wasStarted = statistics.IsStarted;
            statistics.CheckAvailability(key, null);
            return !wasStarted && statistics.IsStarted;
         }
      }

      private void IncrementAndCheck(string feature, string key)
      {
         MonFeatureStatistics statistics = GetStatistics(feature);
         statistics.Increment(key);
         statistics.CheckAvailability(key, null);
      }

      /// <summary>
      /// The counters of a feature, made on first use with the rules of the feature's license or
      /// with the default rules.
      /// </summary>
      private MonFeatureStatistics GetStatistics(string feature)
      {
         if (feature == null)
         {
            throw new ArgumentNullException(nameof(feature));
         }

         lock (_sync)
         {
            if (_disposed)
            {
               throw new ObjectDisposedException(nameof(MonLicenseManager));
            }
            if (!_statistics.TryGetValue(feature, out MonFeatureStatistics statistics))
            {
               string fullName = MonFeatures.Features.TryGetValue(feature, out string name) ? name : feature;
               statistics = _licensedFeatures.TryGetValue(feature, out (MonLicenseFile2 License, MonFeatureRules Rules) licensed)
                  ? new MonFeatureStatistics(this, feature, fullName, licensed.License.IsPerpetual, licensed.License.ExpirationUtc, licensed.Rules)
                  : new MonFeatureStatistics(this, feature, fullName, true, DateTime.MaxValue, MonFeatureRules.CreateDefault());
               _statistics.Add(feature, statistics);
            }
            return statistics;
         }
      }

      /// <summary>
      /// Makes the rules of each feature from the licenses: feature licenses first, then add-ons,
      /// which add to the feature's rules (to the default rules when no feature license covers it).
      /// Rules of another priority than the feature's are refused with a message. The counters of
      /// each feature whose license changed start anew with its new rules.
      /// </summary>
      private void ApplyLicenses(IList<MonLicenseFile2> licenses)
      {
         var features = new Dictionary<string, (MonLicenseFile2 License, MonFeatureRules Rules)>();
         foreach (MonLicenseFile2 license in licenses.OrderBy(x => x.IsAddOn))
         {
            foreach ((string feature, MonFeatureRules rules) in license.Rules)
            {
               if (!features.TryGetValue(feature, out (MonLicenseFile2 License, MonFeatureRules Rules) current))
               {
                  current = (license, license.IsAddOn ? MonFeatureRules.CreateDefault() : new MonFeatureRules(rules));
                  features.Add(feature, current);
                  if (!license.IsAddOn)
                  {
                     continue;
                  }
               }

               try
               {
                  current.Rules.AddOrReplace(rules);
               }
               catch (ArgumentException ex)
               {
                  RaiseMessage(this, new MonPrintMessageEventArgs($"The rules of the license {license.ActivationId.Id} for the feature '{feature}' are not applied. {ex.Message}", MonLogEventType.Warning));
               }
            }
         }

         lock (_sync)
         {
            ImmutableDictionary<string, (MonLicenseFile2 License, MonFeatureRules Rules)> previous = _licensedFeatures;
            _licensedFeatures = features.ToImmutableDictionary();
            _licenses = licenses.ToImmutableList();

            foreach (string feature in previous.Keys.Union(features.Keys))
            {
               bool unchanged = previous.TryGetValue(feature, out var before) && features.TryGetValue(feature, out var after)
                                && before.License == after.License && before.Rules.ToString() == after.Rules.ToString();
               if (!unchanged && _statistics.Remove(feature, out MonFeatureStatistics statistics))
               {
                  statistics.Dispose();
               }
            }
         }
      }

      private IEnumerable<MonDeviceId> GetDeviceIds()
      {
         return CurrentDeviceId == null ? Enumerable.Empty<MonDeviceId>() : new[] { CurrentDeviceId };
      }

      private static string ReadLicenseFile(string path)
      {
         try
         {
            if (new FileInfo(path).Length > MaxLicenseSize)
            {
               throw new InvalidDataException(string.Format(Resources.Error_MonLicenseFile_LicenseSizeMustBeLessThanOrEqualTo, MaxLicenseSize));
            }
            return File.ReadAllText(path);
         }
         catch (IOException ex)
         {
            throw new IOException(Resources.Error_MonLicenseStore_FailedToReadLicenseFile, ex);
         }
         catch (UnauthorizedAccessException ex)
         {
            throw new IOException(Resources.Error_MonLicenseStore_FailedToReadLicenseFile, ex);
         }
      }
   }
}
