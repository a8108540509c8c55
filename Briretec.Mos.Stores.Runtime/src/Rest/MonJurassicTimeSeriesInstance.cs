/*
 * Wraps one named time series for scripts as a path, a comment and a samples array. Store data
 * points are first converted to plain value-state records, and each record then becomes a script
 * value-state object in the same order.
 */
using System.Linq;
using Jurassic;
using Jurassic.Library;
using Briretec.Mos.Core.Runtime.Scripts;
using Briretec.Mos.Core.Runtime.Scripts.Instances;
using Briretec.Mos.Core.Scripts.Runtime.Jint;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Stores.Runtime.Rest.Controllers;

namespace Briretec.Mos.Stores.Runtime.Rest
{
    public sealed class MonJurassicTimeSeriesInstance : ObjectInstance
    {
        /// <summary>
        /// Takes the path and comment from the controller's frozen values, casts each data point's
        /// status to int, and keeps its value and UTC time.
        /// </summary>
        public MonJurassicTimeSeriesInstance(ScriptEngine engine, MonRestStoreController controller, MonSingleValueDataPoint[] samples)
            : this(engine, controller.FrozenSeriesPath, controller.FrozenComment, samples.Select(x => new MonJintValueStateInfo
            {
                status = (int)x.Status,
                value = x.Value,
                time = x.UtcTime
            }).ToArray())
        {
            PopulateFunctions();
            PopulateFields();
        }

        public MonJurassicTimeSeriesInstance(ScriptEngine engine, string path, string comment, MonJintValueStateInfo[] samples) : base(engine)
        {
            Path = path;
            Comment = comment;
            // A null samples array throws ArgumentNullException from Select.
            Samples = MonJurassicUtils.ToJSArray(Engine, samples.Select(x => new MonJurassicValueStateInstance(engine, x)).ToArray());
            PopulateFunctions();
            PopulateFields();
        }

        [JSProperty(Name = "path")]
        public string Path { get; private set; }

        [JSProperty(Name = "comment")]
        public string Comment { get; private set; }

        [JSProperty(Name = "samples")]
        public ArrayInstance Samples { get; private set; }
    }
}
