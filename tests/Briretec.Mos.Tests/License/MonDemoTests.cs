using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.License;
using Briretec.Mos.License.Errors;
using Xunit;

namespace Briretec.Mos.Tests.License
{
    /// <summary>
    /// With no valid license the product runs on the default rules: their limits are counted and a
    /// use beyond them starts the demo period of its feature.
    /// </summary>
    [Collection(MonLicenseCollection.Name)]
    public class MonDemoTests
    {
        [Fact]
        public void SeventeenthTagStartsTheDemo()
        {
            using var manager = new MonLicenseManager();
            var messages = Collect(manager);
            manager.RefreshLicenses();

            for (int i = 0; i < 16; i++)
            {
                manager.IncrementTags("adv-feat");
            }
            Assert.Empty(messages);

            manager.IncrementTags("adv-feat");

            string message = Assert.Single(messages);
            Assert.StartsWith("The demo timer for 'Advanced Features' has been started.", message);
            Assert.Contains("The maximum number of tags associated with feature has been exceeded", message);
            Assert.Contains("Rule = [Tags] <= 16", message);
            Assert.False(manager.IsExpired("adv-feat"));
        }

        [Fact]
        public void DevicesAndChannelsAreNotLimited()
        {
            using var manager = new MonLicenseManager();
            var messages = Collect(manager);

            for (int i = 0; i < 500; i++)
            {
                manager.IncrementDevices("modbus");
                manager.IncrementChannels("modbus");
            }

            Assert.Empty(messages);
            manager.ThrowWhenExpired("modbus");
        }

        [Fact]
        public void ConstraintWithoutRuleStartsTheDemo()
        {
            using var manager = new MonLicenseManager();
            var messages = Collect(manager);

            manager.CheckAvailability("scripts", "Arrays", "expr-1");
            manager.CheckAvailability("scripts", "Arrays", "expr-2");

            string message = Assert.Single(messages);
            Assert.Contains("A special feature has been activated (Source = expr-1, Constraint = Arrays in scripts, Rule = false, Priority = Type-0)", message);
        }

        [Fact]
        public void RuleOverSeveralCountersIsEnforced()
        {
            using var manager = new MonLicenseManager();
            MonFeatureRules rules = MonFeatureRules.Parse("Tags = '[Tags] + [Devices] <= 3', Devices = '[Devices] < 3', Priority = 'Type-1'");
            using var statistics = new MonFeatureStatistics(manager, "modbus", "Modbus Connectivity", true, DateTime.MaxValue, rules);

            statistics.Increment(MonFeatureRules.DevicesKey);
            statistics.Increment(MonFeatureRules.DevicesKey);
            statistics.CheckAvailability(MonFeatureRules.DevicesKey, null);
            statistics.Increment(MonFeatureRules.TagsKey);
            statistics.CheckAvailability(MonFeatureRules.TagsKey, null);
            Assert.False(statistics.IsStarted);

            statistics.Increment(MonFeatureRules.TagsKey);
            statistics.CheckAvailability(MonFeatureRules.TagsKey, null);

            Assert.True(statistics.IsStarted);
            Assert.Equal(2, statistics.GetCounter(MonFeatureRules.TagsKey));
        }

        [Fact]
        public void RuleThatThrowsCountsAsFailed()
        {
            using var manager = new MonLicenseManager();
            var messages = Collect(manager);
            MonFeatureRules rules = MonFeatureRules.Parse("Tags = '[Tags] % [Devices] < 5', Priority = 'Type-1'");
            using var statistics = new MonFeatureStatistics(manager, "modbus", "Modbus Connectivity", true, DateTime.MaxValue, rules);

            statistics.Increment(MonFeatureRules.TagsKey);
            statistics.CheckAvailability(MonFeatureRules.TagsKey, null);

            Assert.True(statistics.IsStarted);
            Assert.Equal(2, messages.Count);
            Assert.StartsWith("Failed to evaluate licensing rule (Feature = modbus, Key = Tags, Rule = [Tags] % [Devices] < 5).", messages[0]);
            Assert.StartsWith("The demo timer for 'Modbus Connectivity' has been started.", messages[1]);
        }

        [Fact]
        public void ExpiredTrialStopsTheFeature()
        {
            using var manager = new MonLicenseManager();
            using var statistics = new MonFeatureStatistics(manager, "modbus", "Modbus Connectivity", false, DateTime.UtcNow.AddMinutes(-1), MonFeatureRules.CreateDefault());

            Assert.True(statistics.IsExpired);
            var error = Assert.Throws<MonDemoPeriodExpiredException>(() => statistics.ThrowWhenExpired());
            Assert.Equal("The demo period for 'Modbus Connectivity' has expired.", error.Message);
        }

        [Fact]
        public void DemoInfoReportsTheStartOnce()
        {
            using var manager = new MonLicenseManager();
            MonDemoInfo info = MonLicenseManager.GetDemoInfo("exprs");

            info.StartExpressionDemoIfNotLicensed(out bool first);
            info.StartExpressionDemoIfNotLicensed(out bool second);

            Assert.Equal("Expressions", info.FeatureFriendlyName);
            Assert.True(first);
            Assert.False(second);
        }

        private static List<string> Collect(MonLicenseManager manager)
        {
            var messages = new List<string>();
            manager.PrintMessage += (sender, e) => messages.Add(e.Message);
            return messages;
        }
    }
}
