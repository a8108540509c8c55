using Newtonsoft.Json;

namespace Briretec.Mos.Core.Converters.Divider {
	/// <summary>
	/// Интерфейс объекта, представляющего свойства конвертера-сокращателя аргумента
	/// </summary>
	public interface IMonCommonDivideValueConverter : IMonCommonValueConverter {
		/// <summary>
		/// Делитель
		/// </summary>
		[JsonProperty("D")]
		double Divider { get; set; }
	}
}
