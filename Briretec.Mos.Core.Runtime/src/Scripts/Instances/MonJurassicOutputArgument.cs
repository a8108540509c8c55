using Jurassic;
using Jurassic.Library;
using Briretec.Mos.Core.Scripts.Runtime.Jint.Method;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Wraps a method output argument so scripts can read and set value, description and dataType.
    /// </summary>
    public sealed class MonJurassicOutputArgument : MonJurassicMethodArgument<MonJintMethodOutputArgumentInfo>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonJurassicOutputArgument"/> class.
        /// </summary>
        /// <param name="engine">The Jurassic script engine.</param>
        /// <param name="argumentInfo">The output argument info.</param>
        public MonJurassicOutputArgument(ScriptEngine engine, MonJintMethodOutputArgumentInfo argumentInfo) : base(
            engine, argumentInfo)
        {          
            // Registers any members on this sealed type; the inherited ones were registered by the
            // base.
            PopulateFunctions();
            PopulateFields();
        }
    }
}
