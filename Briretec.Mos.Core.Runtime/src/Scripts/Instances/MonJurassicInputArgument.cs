using Jurassic;
using Jurassic.Library;
using Briretec.Mos.Core.Scripts.Runtime.Jint.Method;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Wraps a method input argument so scripts can read and set value, description and dataType.
    /// </summary>
    public sealed class MonJurassicInputArgument : MonJurassicMethodArgument<MonJintMethodInputArgumentInfo>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonJurassicInputArgument"/> class.
        /// </summary>
        /// <param name="engine">The Jurassic script engine.</param>
        /// <param name="argumentInfo">The input argument info.</param>
        public MonJurassicInputArgument(ScriptEngine engine, MonJintMethodInputArgumentInfo argumentInfo) : base(engine,
            argumentInfo)
        {         
            // Registers any members on this sealed type; the inherited ones were registered by the
            // base.
            PopulateFunctions();
            PopulateFields();
        }
    }
}
