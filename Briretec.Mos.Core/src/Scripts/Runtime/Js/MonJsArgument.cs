/*
 * Base for the script-facing method argument wrappers, fixing a name, a description and a data
 * type at construction.
 */
using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
	public abstract class MonJsArgument : MonJsObject
	{
		protected MonJsArgument(string name, string description, MonDataType dataType)
		{
			Name = name;
			Description = description;
			UnderlyingDataType = dataType;
		}

		public string Name { get; }

		public string Description { get; }

		/// <summary>
		/// Scripts see only the type's name, while the MonDataType itself stays hidden.
		/// </summary>
		public string DataType => UnderlyingDataType.Name;

		[MonJsIgnoreMember]
		public MonDataType UnderlyingDataType { get; }
	}
}
