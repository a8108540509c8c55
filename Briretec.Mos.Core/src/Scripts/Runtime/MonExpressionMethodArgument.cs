/*
 * Base for script method arguments, holding a value and the type that created it, which stays null
 * unless set.
 */
using System;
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
	public class MonExpressionMethodArgument {
		public object Value { get; set; }

		public System.Type CreatorType { get; set; } = null;
	}
}
