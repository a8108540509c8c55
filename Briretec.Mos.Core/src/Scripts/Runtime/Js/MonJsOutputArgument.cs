/*
 * Script-facing output argument that starts at its data type's default value, which scripts may
 * overwrite. It also carries a hidden position index supplied by the caller.
 */
using System;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Method;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.Method;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
	public sealed class MonJsOutputArgument : MonJsArgument
	{
		public MonJsOutputArgument(string name, string description, MonDataType dataType, int index)
			: base(name, description, dataType)
		{
			Value = dataType.GetDefaultValue();
			Index = index;
		}

		public object Value { get; set; }

		[MonJsIgnoreMember]
		public static MonJsOutputArgument CreateFrom(MonRuntimeMethodOutputArgument argument, int index)
		{
			argument.GetKnownState(MonRuntimeStateType.Current, out MonMethodOutputArgumentPrototype prototype);
			// Name, description and type come from the runtime argument in the same way as for
			// input arguments, and the index is passed through unchanged.
			return new MonJsOutputArgument(argument.GetId(MonRuntimeStateType.Current).ToString(), prototype.Description, prototype.DataType, index);
		}

		[MonJsIgnoreMember]
		public int Index { get; }
	}
}
