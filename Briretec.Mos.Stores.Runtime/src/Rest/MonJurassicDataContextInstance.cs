/*
 * Builds the data context object that Jurassic scripts see, exposing a token, a series array and a
 * secret string. FillSeries fills it from store controllers paired with their data points.
 * FillTest instead fills it with random samples for ten fixed series paths. Either call replaces
 * the series and secret string set before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jurassic;
using Jurassic.Library;
using Briretec.Mos.Core.Runtime.Scripts;
using Briretec.Mos.Core.Scripts.Runtime.Jint;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Stores.Runtime.Rest.Controllers;

namespace Briretec.Mos.Stores.Runtime.Rest
{
    public sealed class MonJurassicDataContextInstance : ObjectInstance
    {
        public MonJurassicDataContextInstance(ScriptEngine engine) : base(engine)
        {
            // Registers this object's attributed members with the engine so scripts can reach
            // them.
            PopulateFunctions();
            PopulateFields();
        }

        public void FillSeries(string secretString, Tuple<MonRestStoreController, MonSingleValueDataPoint[]>[] series)
        {
            SecretString = secretString;
            // Each pair becomes one time-series object carrying the controller's path and comment,
            // and the series keep the input array's order.
            Series = MonJurassicUtils.ToJSArray(Engine, series.Select(x => new MonJurassicTimeSeriesInstance(Engine, x.Item1, x.Item2)).ToArray());
        }

        public void FillTest()
        {
            SecretString = "[SECRET_STRING]";
            var series = new List<MonJurassicTimeSeriesInstance>();
            var now = DateTime.UtcNow;
            for (int seriesIndex = 0; seriesIndex < TestSeries.Length; seriesIndex++)
            {
                var samples = new List<MonJintValueStateInfo>();
                // Each series gets 1 to 4 samples, because the upper bound of Random.Next is
                // exclusive.
                for (int count = Random.Next(1, 5), sampleIndex = 0; sampleIndex < count; sampleIndex++)
                {
                    double value;
                    // Series 0 to 4 get values 0 or 1; the rest get a random fraction times an
                    // integer in [-1000, 999], for example 0.25 * -400 = -100.
                    if (seriesIndex <= 4)
                    {
                        value = Random.NextDouble() > 0.5 ? 1 : 0;
                    }
                    else
                    {
                        value = Random.NextDouble() * Random.Next(-1000, 1000);
                    }
                    // Samples step forward one second from about five seconds before now: index 0
                    // lands at now - 5000 ms plus 0 to 9 ms, and index 3 at now - 2000 ms plus 0
                    // to 9 ms. Status is always 0.
                    samples.Add(new MonJintValueStateInfo
                    {
                        status = 0,
                        time = now.AddMilliseconds((5 - sampleIndex) * -1000 + Random.Next(10)),
                        value = value
                    });
                }
                series.Add(new MonJurassicTimeSeriesInstance(Engine, TestSeries[seriesIndex], "Comment #" + seriesIndex, samples.ToArray()));
            }
            Series = MonJurassicUtils.ToJSArray(Engine, series.ToArray());
        }

        [JSProperty(Name = "token")]
        public object Token { get; set; }

        [JSProperty(Name = "series")]
        public ArrayInstance Series { get; private set; }

        [JSProperty(Name = "secretString")]
        public string SecretString { get; private set; }

        private static readonly string[] TestSeries =
        {
            "Plant.Generator1.Engine Flag.Modes.Modes Auto",
            "Plant.Generator1.Alarms.Overload",
            "Plant.Generator1.Alarms.No Fuel",
            "Plant.Generator1.Alarms.No Start",
            "Plant.Generator1.Alarms.Battery Low",
            "Plant.Generator1.Power full.S Gen kVA",
            "Plant.Generator1.Power full.kWh",
            "Plant.Generator1.Fuel - Air.Gas Flow",
            "Plant.Generator1.Fuel - Air.Manifold Temp",
            "Plant.Generator1.Fuel - Air.Fuel Vlv Outlet"
        };

        private static readonly Random Random = new Random();
    }
}
