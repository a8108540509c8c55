/*
 * Groups a script method's input and output arguments into one object. The constructor stores both
 * arrays as given, and the properties cannot be reassigned afterward.
 */
using Jint;
using Jint.Native;
using Jint.Native.Object;
using Jint.Runtime.Interop;
using Briretec.Common;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Runtime;
using PostSharp.Reflection;

namespace Briretec.Mos.Core.Scripts.Runtime {
	public sealed class MonExpressionMethodArguments {

		/// <summary>
		/// The arrays are kept by reference with no null check, so later changes to their elements
		/// show through the properties.
		/// </summary>
		public MonExpressionMethodArguments(MonExpressionMethodInputArgument[] inputs, MonExpressionMethodOutputArgument[] outputs) {
			InputArguments = inputs;
			OutputArguments = outputs;

		}

		public MonExpressionMethodInputArgument[] InputArguments { get; }

		public MonExpressionMethodOutputArgument[] OutputArguments { get; }
	}
}
