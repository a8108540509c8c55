/*
 * Marks an argument as an output of a script method and adds nothing to the inherited value and
 * creator type.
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
	public sealed class MonExpressionMethodOutputArgument:MonExpressionMethodArgument {
	}
}
