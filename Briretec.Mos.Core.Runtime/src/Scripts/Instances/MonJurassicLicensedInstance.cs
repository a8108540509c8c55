using Jurassic;
using Jurassic.Library;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.License;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Provides a JS instance with the ability to determine if the server has been licensed.
    /// </summary>
    public abstract class MonJurassicLicensedInstance : ObjectInstance
    {
        /// <summary>
        /// Initialize new instance.
        /// </summary>
        /// <param name="target">The runtime object in which this instance is being accessed from.</param>
        /// <param name="engine">The Jurassic script engine.</param>
        protected MonJurassicLicensedInstance(IMonRuntimeObject target, ScriptEngine engine) : base(engine)
        {
            // Kept so the demo-start message can be logged against the object that ran the script.
            Target = target;
        }

        /// <inheritdoc />
        protected MonJurassicLicensedInstance(ObjectInstance prototype) : base(prototype)
        {
        }

        /// <inheritdoc />
        protected MonJurassicLicensedInstance(ScriptEngine engine, ObjectInstance prototype) : base(engine, prototype)
        {
        }

        /// <summary>
        /// Starts the demo if not licensed.
        /// </summary>
        public void StartDemoIfNotLicensed()
        {
            // All licensed script helpers share the "exprs" demo entry, so file, folder and ODBC
            // use start one common timer.
            var info = MonLicenseManager.GetDemoInfo("exprs");
            // demoStarted is true only on the call that starts the timer, so the message is logged
            // once and not on every call.
            info.StartExpressionDemoIfNotLicensed(out var demoStarted);
            if (demoStarted)
            {
                // The instance must have been built with a target; the prototype-only constructors
                // leave Target null, so reaching this line from one of them would throw.
                Target.Log(
                    string.Format(
                        Resources.Text_Demo_DemoTimerForStarted__DemoTimeExpiresInMinutes,
                        info.FeatureFriendlyName,
                        180),
                    MonLogEventType.Info);
            }
        }

        /// <summary>
        /// Null when the instance was made with a prototype-only constructor.
        /// </summary>
        public IMonRuntimeObject Target { get; }
    }
}
