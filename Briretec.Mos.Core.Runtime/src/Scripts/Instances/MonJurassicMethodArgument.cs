/*
 * Base wrapper that shows one method argument info to scripts as value, description and dataType.
 * It converts between Jurassic and CLR values on every access and keeps no copy of the value.
 */
using System;
using Jurassic;
using Jurassic.Library;
using Briretec.Mos.Core.Scripts.Runtime.Jint.Method;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    public abstract class MonJurassicMethodArgument<T> : ObjectInstance where T : IMonJintMethodArgument
    {
        private readonly T _argumentInfo;

        protected MonJurassicMethodArgument(ScriptEngine engine, [NotNull] T argumentInfo) : base(engine)
        {
            // Null is rejected here, so every property can read the info without a null check.
            _argumentInfo = argumentInfo ?? throw new ArgumentNullException(nameof(argumentInfo));

            // Passing this generic base type registers the members declared here.
            PopulateFunctions(typeof(MonJurassicMethodArgument<T>));
            PopulateFields(typeof(MonJurassicMethodArgument<T>));
        }

        [JSProperty(Name = "value")]
        public ObjectInstance Value
        {
            get => MonJurassicUtils.ToJurassic(Engine, (object) _argumentInfo.Value);
            // The converted value is written into the shared info object. The change is seen
            // through ArgumentInfo and through any other wrapper of the same info.
            set => _argumentInfo.Value = MonJurassicUtils.FromJurassic(value);
        }

        [JSProperty(Name = "description")]
        public ObjectInstance Description => MonJurassicUtils.ToJurassic(Engine, _argumentInfo.Description);

        [JSProperty(Name = "dataType")]
        public ObjectInstance DataType => MonJurassicUtils.ToJurassic(Engine, _argumentInfo.DataType);

        public T ArgumentInfo => _argumentInfo;
    }
}
