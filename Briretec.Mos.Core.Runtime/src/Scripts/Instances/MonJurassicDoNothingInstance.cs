using System.Security.Cryptography;

using Jurassic;
using Jurassic.Library;

using Briretec.Mos.Core.Scripts.Runtime.Jint;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
	/// <summary>
	///		Do nothing function class mechanism from Jurassic.
	/// </summary>
	public sealed class MonJurassicDoNothingInstance : ObjectInstance
	{
		/// <summary>
		///     Initializes an instance of the <see cref="MonJurassicDoNothingInstance"/> class.
		/// </summary>
		/// <param name="engine">The running <see cref="ScriptEngine" /> instance. Cannot be <c>null</c>.</param>
		public MonJurassicDoNothingInstance(ScriptEngine engine)
			: base(engine)
		{

		}
    }
}
