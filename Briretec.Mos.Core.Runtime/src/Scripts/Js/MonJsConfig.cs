using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Scripts.Runtime.Js;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
	/// <summary>
	/// The root for configuration objects exposed to JavaScript.
	/// Expressions and Activities both access this object using 'Builtin.Config' to configure the underlying objects like Scripts.
	/// </summary>
	/// <seealso cref="Briretec.Mos.Core.Scripts.Runtime.Js.MonJsDependingObject" />
	public sealed class MonJsConfig : MonJsDependingObject
    {
        /// <summary>
        /// Tags config shares the same target as the root config object.
        /// </summary>
        public MonJsConfig(IMonRuntimeObject target) : base(target)
        {
            Tags = new MonJsTagsConfig(target);
        }
        

        public MonJsTagsConfig Tags { get; }
    }
}
