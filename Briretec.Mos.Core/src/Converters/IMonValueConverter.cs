using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Converters {
	/// <summary>
	/// Интерфейс объекта-конвертера значений аргументов
	/// </summary>
	public interface IMonValueConverter : IMonCommonValueConverter, IMonSummaryTrackingObject, IMonUniqueObject<MonSingleId>, IMonNotifyPropertyChanging, IMonDisplayTextPresenter {
		/// <summary>
		/// Проверяет, поддерживает ли конвертер преобразование данных заданного типа
		/// </summary>
		/// <param name="dataType">Проверяемый тип данных</param>
		bool CanConvertDataType([NotNull]MonDataType dataType);
	}
}
