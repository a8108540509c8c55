using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Scripts.Runtime.Js;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
	/// <summary>
	/// The root for the built-in objects, i.e. configuration and runtime access.
	/// Expressions and Activities access this object using 'Builtin'
	/// </summary>
	/// <seealso cref="Briretec.Mos.Core.Scripts.Runtime.Js.MonJsDependingObject" />
	public sealed class MonJsBuiltin : MonJsDependingObject
    {
        /// <summary>
        /// Global name under which scripts reach this object, as in 'Builtin.Config'.
        /// </summary>
        public const string OBJECT_NAME = "Builtin";

        /// <summary>
        /// Config and Rt are built once per target and bound to that target.
        /// </summary>
        public MonJsBuiltin(IMonRuntimeObject target) : base(target)
        {
            Config = new MonJsConfig(target);
            Rt = new MonJsRuntime(target);
        }

        public MonJsConfig Config { get; }
        
        public MonJsRuntime Rt { get; }
    }
}
