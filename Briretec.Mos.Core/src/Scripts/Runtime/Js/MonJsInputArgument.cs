/*
 * Script-facing input argument whose value is converted once to its data type at construction and
 * is read-only afterwards.
 */
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Method;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.Method;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
	public sealed class MonJsInputArgument : MonJsArgument
	{
		public MonJsInputArgument(string name, string description, MonDataType dataType, object initialValue)
			: base(name, description, dataType)
		{
			Value = dataType.ConvertValueFrom(initialValue, false);
		}

		public object Value { get; }

		[MonJsIgnoreMember]
		public static MonJsInputArgument CreateFrom(MonRuntimeMethodInputArgument argument, object initialValue)
		{
			argument.GetKnownState(MonRuntimeStateType.Current, out MonMethodInputArgumentPrototype prototype);
			// The argument's current id, as a string, becomes the name; the description and data
			// type come from its current known prototype.
			return new MonJsInputArgument(argument.GetId(MonRuntimeStateType.Current).ToString(), prototype.Description, prototype.DataType, initialValue);
		}
	}
}
