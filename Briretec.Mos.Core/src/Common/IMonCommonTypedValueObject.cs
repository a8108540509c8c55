using Newtonsoft.Json;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Json;

namespace Briretec.Mos.Core.Common {
	/// <summary>
	/// Интерфейс объекта, представляющего типизированное значение
	/// </summary>
	public interface IMonCommonTypedValueObject {
		/// <summary>
		/// Тип данных, которым представляется объект
		/// </summary>
		[JsonProperty("dt"), JsonConverter(typeof(MonDataTypeJsonConverter)), CanBeNull]
		MonDataType DataType { get; set; }

		/// <summary>
		/// Определяет правило преобразования типа данных в типизированное значение с учетом требований
		/// точности и величины
		/// </summary>
		[JsonProperty("dtstc")]
		bool IsStrict { get; set; }

		/// <summary>
		/// Определяет необходимость применения назначенного типа данных типизированного значения
		/// </summary>
		[JsonIgnore]
		bool IsRequired { get; }
	}
}
