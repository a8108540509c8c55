using Newtonsoft.Json;

namespace Briretec.Mos.Core.Converters.Scaling {
	/// <summary>
	/// Интерфейс объекта, представляющего свойства преобразователя линейного масштаба аргумента
	/// </summary>
	public interface IMonCommonLinearScaleValueConverter : IMonCommonValueConverter {
		/// <summary>
		/// Высокий сырой уровень
		/// </summary>
		[JsonProperty("RH")]
		double RawHight { get; set; }

		/// <summary>
		/// Низкий сырой уровень
		/// </summary>
		[JsonProperty("RL")]
		double RawLow { get; set; }

		/// <summary>
		/// Высокий масштабированный уровень
		/// </summary>
		[JsonProperty("SH")]
		double ScaledHight { get; set; }

		/// <summary>
		/// Низкий масштабированный уровень
		/// </summary>
		[JsonProperty("SL")]
		double ScaledLow { get; set; }

		/// <summary>
		/// Фиксировать уровень до верхнего значения равного верхнему диапазону масштабированного
		/// значения
		/// </summary>
		[JsonProperty("cllhgh")]
		bool ClampHigh { get; set; }

		/// <summary>
		/// Фиксировать уровень до нижнего значения равного нижнему диапазону масштабированного
		/// значения
		/// </summary>
		[JsonProperty("cllow")]
		bool ClampLow { get; set; }
	}
}
