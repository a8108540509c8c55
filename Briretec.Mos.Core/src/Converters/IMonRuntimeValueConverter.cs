using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Converters {
	/// <summary>
	/// Интерфейс прототипа объекта-конвертера значений аргументов в родительском объекте
	/// </summary>
	public interface IMonRuntimeValueConverter : IMonRuntimeObject, IMonRuntimeHierarchy {
		/// <summary>
		/// Выполняет преобразование аргумента в соответствии с текущими спецификациями конвертера
		/// </summary>
		/// <param name="value">Значение преобразуемого аргумента</param>
		object Convert(object value);

        /// <summary>
		/// Выполняет обратное преобразование аргумента в соответствии с текущими спецификациями конвертера
		/// </summary>
		/// <param name="value">Значение преобразуемого аргумента</param>
        object ConvertBack(object value);

		/// <summary>
		/// Возвращает тип данных конвертированного аргумента, соответствующий данному типу исходного аргумента
		/// </summary>
		/// <param name="sourceDataType">Тип преобразуемого аргумента</param>
		MonDataType GetDataType(MonDataType sourceDataType);
	}
}
