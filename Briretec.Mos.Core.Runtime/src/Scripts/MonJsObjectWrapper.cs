using System.Collections.Generic;
using Jint.Native.Object;

namespace Briretec.Mos.Core.Runtime.Scripts
{
	/// <summary>
	/// Used for wrapping values that where given by the scripting engine to client scripts.
	/// It provides the underlying value in the 'Underlying' property and also contains the actual JS-value.
	/// The actual JS-Value is important when these values are retransfered to .NET again in order to avoid re-compilation.
	/// </summary>
	public sealed class MonJsObjectWrapper : Dictionary<string, object>
    {
        /// <summary>
        /// Converted records whether the underlying value was already converted; this class only
        /// stores it.
        /// </summary>
        public MonJsObjectWrapper(object underlying, ObjectInstance jsInstance, bool converted)
        {
            Underlying = underlying;
            JsInstance = jsInstance;
            Converted = converted;
        }

        /// <summary>
        /// Original .NET value that the converter returns when the wrapper comes back from script
        /// code.
        /// </summary>
        public object Underlying { get; }

        public ObjectInstance JsInstance { get; }

        public bool Converted { get; }
    }
}
