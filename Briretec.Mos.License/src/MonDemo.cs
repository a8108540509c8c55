/*
 * Tracks per-key usage counters for one licensed feature and enforces two time limits: a trial end
 * date for non-perpetual licenses, checked each minute by a timer, and a three-hour demo window
 * that opens the first time a counter's rule fails. Callers Increment a key, then call
 * CheckAvailability, which evaluates that key's rule against a snapshot of the five named
 * counters. A failing rule marks the key forbidden, which stops its counter, and starts the demo
 * timer once. Demo expiry is measured with MonLicenseManager.UptimeMilliseconds rather than the
 * wall clock, and IsExpired and ThrowWhenExpired combine both limits. Messages go out through the
 * manager's RaiseMessage, and shared state is guarded by lock(this) plus a concurrent dictionary.
 */
using Briretec.Common.Utils;
using Briretec.Mos.License.Errors;
using NCalc;
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using NCalc.LambdaCompilation;

namespace Briretec.Mos.License
{
   /// <summary>
   /// Object is used to count certain important actions made by the product and implement the demo period if certain
   /// limits are exceeded.
   /// </summary>
   public class MonFeatureStatistics : IDisposable
   {
      /// <summary>
      /// Raised by StartDemoTimer only on its first successful call, so at most once per instance.
      /// </summary>
      public event EventHandler<MonDemoTimerEventArgs> DemoStarted;
      /// <summary>
      /// Raised on a timer thread once uptime reaches EndingMillis, after which the demo timer is
      /// stopped.
      /// </summary>
      public event EventHandler<MonDemoTimerEventArgs> DemoExpired;

      /// <summary>
      /// Both timers tick once a minute, so an expiry can be noticed up to about a minute after it
      /// happens.
      /// </summary>
      private const int ClockInterval = 60 * 1000; /* In milliseconds */
      /// <summary>
      /// 3 * 60 * 60 = 10800 seconds; EndingMillis multiplies this by 1000 in long arithmetic,
      /// giving 10,800,000 ms after the start.
      /// </summary>
      public const int DemoSeconds = 3 * 60 * 60; /* Three hours */

      /// <summary>
      /// Set by the first StartDemoTimer call and also by Dispose; nothing here clears it.
      /// </summary>
      private bool _started;
      /// <summary>
      /// Uptime in milliseconds when the demo started; the base that EndingMillis adds the demo
      /// length to.
      /// </summary>
      private long _startingMillis;
      private readonly string _feature;
      private readonly string _fullName;
      private readonly bool _perpetual;
      private readonly DateTime _expirationUtc;
      private System.Timers.Timer _demoClock;
      private readonly System.Timers.Timer _trialClock;
      /// <summary>
      /// Uses the dictionary's default string comparer, so lookups here are case-sensitive.
      /// </summary>
      private readonly ConcurrentDictionary<string, MonKeyStatistic> _statistics = new ConcurrentDictionary<string, MonKeyStatistic>();
      private readonly MonLicenseManager _manager;
      private readonly MonFeatureRules _rules;

      /// <summary>
      /// Throws ArgumentNullException for a null manager, feature, fullName or rules. Only
      /// non-perpetual licenses start the trial timer and announce the end date; for perpetual ones
      /// _trialClock stays null.
      /// </summary>
      public MonFeatureStatistics(MonLicenseManager manager, string feature, string fullName, bool perpetual, DateTime expirationUtc, MonFeatureRules rules)
      {
         _manager = manager ?? throw new ArgumentNullException(nameof(manager));
         _feature = feature ?? throw new ArgumentNullException(nameof(feature));
         _fullName = fullName ?? throw new ArgumentNullException(nameof(fullName));
         _perpetual = perpetual;
         _expirationUtc = expirationUtc;
         _rules = rules ?? throw new ArgumentNullException(nameof(rules));

         lock (this)
         {
            if (!perpetual)
            {
               _trialClock = new System.Timers.Timer(ClockInterval);
               _trialClock.Elapsed += TrialClockElapsed;
               _trialClock.Start();

               string msg = $"The trial period for {fullName} will expire on {expirationUtc:yyyy-MM-dd}.";
               InvokePrintMessage(msg);
            }
         }
      }

      #region Private Methods

      /// <summary>
      /// Unhooks and disposes whichever timers exist. Setting _started means any later
      /// StartDemoTimer call returns false without creating a new timer.
      /// </summary>
      public void Dispose()
      {
         lock (this)
         {
            if (_demoClock != null)
            {
               _demoClock.Elapsed -= DemoClockElapsed;
               _demoClock.Dispose();
            }
            if (_trialClock != null)
            {
               _trialClock.Elapsed -= TrialClockElapsed;
               _trialClock.Dispose();
            }
            _started = true;
         }
      }
      /// <summary>
      /// On each tick past _expirationUtc, marks every key present at that moment as forbidden so
      /// Increment stops counting it, then stops the timer. Keys added after this tick are not
      /// marked.
      /// </summary>
      private void TrialClockElapsed(object sender, System.Timers.ElapsedEventArgs e)
      {
         if (!_perpetual)
         {
            if (DateTime.UtcNow > _expirationUtc)
            {
               //Expired
               string text = $"Trial period for '{_fullName}' has expired.";
               InvokePrintMessage(text);
               lock (this)
               {
                  foreach ((_, MonKeyStatistic value) in _statistics)
                  {
                     value._forbidden = true;
                  }
                  _trialClock?.Stop();
               }
            }
         }
      }

      /// <summary>
      /// Runs on a timer thread and takes the lock only to stop the timer. The message and the
      /// DemoExpired event are sent before the stop.
      /// </summary>
      private void DemoClockElapsed(object sender, System.Timers.ElapsedEventArgs e)
      {
         //See comment in StartDemoTime method
         if (MonLicenseManager.UptimeMilliseconds >= EndingMillis)
         {
            string mss = $"Demo period for '{_fullName}' has expired.";
            InvokePrintMessage(mss);

            DemoExpired?.Invoke(this, new MonDemoTimerEventArgs(_feature));

            lock (this)
            {
               _demoClock?.Stop();
            }
         }
      }

      private void InvokePrintMessage(string message)
      {
         _manager.RaiseMessage(this, new MonPrintMessageEventArgs(message));
      }

      /// <summary>
      /// Returns true only on the first call; that call records the current uptime as the demo
      /// start and starts the minute timer. Every later call returns false and changes nothing.
      /// </summary>
      private bool StartDemoTimer()
      {
         //Note that Windows computer time settings to be safe against users changing the PC time, so that it must not affect UptimeMilliseconds value
         lock (this)
         {
            if (_started)
            {
               return false; //Only the first time
            }
            _started = true;
            _startingMillis = MonLicenseManager.UptimeMilliseconds;

            _demoClock = new System.Timers.Timer(ClockInterval);
            _demoClock.Elapsed += DemoClockElapsed;
            _demoClock.Start();
         }

         DemoStarted?.Invoke(this, new MonDemoTimerEventArgs(_feature));

         return true;
      }

      /// <summary>
      /// Example: the demo started at uptime 1,000,000 ms, so EndingMillis is 11,800,000; at uptime
      /// 4,000,000 the result is 7,800,000 / 1000 / 60 = 130 minutes. Integer division truncates,
      /// and the result is clamped at 0 once the window has passed.
      /// </summary>
      private long CalcMinutesLeft()
      {
         long val = ((EndingMillis - MonLicenseManager.UptimeMilliseconds) / 1000L) / 60L;
         if (val < 0)
         {
            val = 0;
         }
         return val;
      }
      #endregion

      #region Public methods

      /// <summary>
      /// Increments a counter.
      /// </summary>
      /// <param name="key">Key of counter.</param>
      public void Increment(string key)
      {
         // An unseen key gets a new entry with a zero count and not forbidden. The argument object
         // is built on every call, even when the key already exists.
         MonKeyStatistic stat = _statistics.GetOrAdd(key, new MonKeyStatistic());
         if (!stat._forbidden)
         {
            // Runs outside lock(this) and is skipped once the key is forbidden; int.MaxValue is
            // passed as the bound.
            MathUtils.SafeIncrement(ref stat._total, int.MaxValue);
         }
      }

      /// <summary>
      /// Builds a context from the current five counters, where a missing key reads as 0, and runs
      /// the compiled rule. Any exception is reported as a message and returns false, so the caller
      /// treats a broken rule like an exceeded limit.
      /// </summary>
      private bool EvaluateRule(string feature, string key, (string expr, Func<MonRuleContext, bool> func) rule)
      {
         try
         {
            MonRuleContext context = new MonRuleContext
            {
               Channels = GetCounter("Channels"),
               Devices = GetCounter("Devices"),
               Tags = GetCounter("Tags"),
               TimeSeries = GetCounter("TimeSeries"),
               Expressions = GetCounter("Expressions")
            };
            return rule.func.Invoke(context);

#pragma warning disable CA1031 // Do not catch general exception types
         }
         catch (Exception ex)
         {
            InvokePrintMessage($"Failed to evaluate licensing rule (Feature = {feature}, Key = {key}, Rule = {rule.expr}). {ex.Message}");
         }
#pragma warning restore CA1031 // Do not catch general exception types
            return false;
      }

      /// <summary>
      /// Verifies whether the value of a counter is beyond its limit and then to start or continue the demo time if
      /// license is not \"always on\".
      /// </summary>
      /// <param name="source">Source of roll.</param>
      /// <param name="key">Key of counter.</param>
      public void CheckAvailability(string key, string source)
      {
         // A key with no rule gets the always-false rule from GetRule, so its first check fails.
         // Only the first failing check of a key acts: it marks the key forbidden, starts the demo
         // (or joins the running one) and prints a message. Once a key is forbidden, later checks
         // of it do nothing.
         MonKeyStatistic stat = _statistics.GetOrAdd(key, new MonKeyStatistic());
         (string, Func<MonRuleContext, bool>) rule = _rules.GetRule(key);
         lock (this)
         {
            if (!stat._forbidden)
            {
               if (!EvaluateRule(_feature, key, rule))
               {
                  stat._forbidden = true;
                  StartDemoTimer();

                  // Uses the raw key as the description when MonFeatures has no entry for this
                  // feature and key pair.
                  if (!MonFeatures.FeatureDetails.TryGetValue((_feature, key), out string constraintDescription))
                  {
                     constraintDescription = key;
                  }

                  // Example: source "import" and key Tags with the default rule gives "Source =
                  // import, Constraint = ..., Rule = [Tags] <= 16, Priority = Type-0"; a null
                  // source drops the "Source = ..." part.
                  string constraintDetails = (source != null ? $"Source = {source}, " : string.Empty) + $"Constraint = {constraintDescription}, Rule = {rule.Item1}, Priority = {_rules.Priority}";

                  string mss;
                  // Read after StartDemoTimer, so when a second key fails later, this shows the
                  // time left in the running window, not a full three hours.
                  long minutesLeft = CalcMinutesLeft();
                  // Keys are compared ignoring case here; any key other than these four gets the
                  // generic "special feature" text.
                  if (String.Equals(key, "Tags", StringComparison.OrdinalIgnoreCase))
                  {
                     mss = $"The demo timer for '{_fullName}' has been started. Demo time expires in {minutesLeft} minutes. " +
                         $"The maximum number of tags associated with feature has been exceeded ({constraintDetails}).";
                  }
                  else if (String.Equals(key, "TimeSeries", StringComparison.OrdinalIgnoreCase))
                  {
                     mss = $"The demo timer for '{_fullName}' has been started. Demo time expires in {minutesLeft} minutes. " +
                         $"The maximum number of time series associated with feature has been exceeded ({constraintDetails}).";
                  }
                  else if (String.Equals(key, "Channels", StringComparison.OrdinalIgnoreCase))
                  {
                     mss = $"The demo timer for '{_fullName}' has been started. Demo time expires in {minutesLeft} minutes. " +
                         $"The maximum number of channel-level devices associated with feature has been exceeded ({constraintDetails}).";
                  }
                  else if (String.Equals(key, "Devices", StringComparison.OrdinalIgnoreCase))
                  {
                     mss = $"The demo timer for '{_fullName}' has been started. Demo time expires in {minutesLeft} minutes. " +
                         $"The maximum number of devices associated with feature has been exceeded ({constraintDetails}).";
                  }
                  else
                  {
                     mss = $"The demo timer for '{_fullName}' has been started. Demo time expires in {minutesLeft} minutes. " +
                         $"A special feature has been activated ({constraintDetails}).";
                  }

                  InvokePrintMessage(mss);
               }
            }
         }
      }

      /// <summary>
      /// Throws an appropriate <see cref="Briretec.Mos.License.Errors.MonDemoPeriodExpiredException"/> exception
      /// if the demo period expired.
      /// </summary>
      public void ThrowWhenExpired()
      {
         // IsExpired covers both the demo window and the trial date.
         if (IsExpired)
         {
            throw new MonDemoPeriodExpiredException(_fullName);
         }
      }

      /// <summary>
      /// Returns value of the counter associated with <paramref name="key"/>.
      /// </summary>
      /// <param name="key">Key of the counter.</param>
      public int GetCounter(string key)
      {
         // An unseen key counts as 0 and adds no entry.
         if (!_statistics.TryGetValue(key, out MonKeyStatistic value))
         {
            return 0;
         }
         return value._total;
      }

      /// <summary>
      /// _total is a plain field so it can be passed by ref to the increment helper. _forbidden is
      /// volatile because Increment reads it outside the lock while timer callbacks and
      /// CheckAvailability write it.
      /// </summary>
      private class MonKeyStatistic
      {
         public int _total;
         public volatile bool _forbidden;
      }

      #endregion Public methods

      #region Properies

      /// <summary>
      /// Before the demo starts this is long.MaxValue, so no uptime value can reach it.
      /// </summary>
      protected long EndingMillis => !_started ? long.MaxValue : _startingMillis + (long)DemoSeconds * 1000L;

      public bool IsStarted => _started;

      /// <summary>
      /// True once uptime passes the demo window, or, for non-perpetual licenses, once the UTC wall
      /// clock passes the trial end date.
      /// </summary>
      public bool IsExpired => (_started && MonLicenseManager.UptimeMilliseconds > EndingMillis) || (!_perpetual && DateTime.UtcNow > _expirationUtc);

      #endregion Properies
   }

   /// <summary>
   /// Counter snapshot passed to the compiled rule predicates; its property names match the
   /// bracketed names used in rule text, such as [Tags].
   /// </summary>
   public class MonRuleContext
   {
      public int Channels { get; set; }
      public int Devices { get; set; }
      public int Tags { get; set; }
      public int Expressions { get; set; }
      public int TimeSeries { get; set; }
   }

   /// <summary>
   /// Carries the feature key, not the display name.
   /// </summary>
   public class MonDemoTimerEventArgs : EventArgs
   {
      public MonDemoTimerEventArgs(string feature)
      {
         Feature = feature;
      }
      public string Feature { get; private set; }
   }
}
