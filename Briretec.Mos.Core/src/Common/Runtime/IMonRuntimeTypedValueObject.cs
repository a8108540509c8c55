using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Common.Runtime {
	/// <summary>
	/// Интерфейс прототипа объекта, представляющего типизированное аргументом значение
	/// </summary>
	public interface IMonRuntimeTypedValueObject : IMonRuntimeObject, IMonRuntimeHierarchy {
		/// <summary>
		/// Тип данных, которым представляется объект
		/// </summary>
		MonDataType DataType { get; }
	}
}
