using Briretec.Mos.Core.DataModel.Buffer;

namespace Briretec.Mos.Core {
	/// <summary>
	/// Интерфейс клиентского контекста
	/// </summary>
	public interface IMonClientContext : IMonContext, IMonSlotIndexHolder {
		/// <summary>
		/// Указывает, следует ли генерировать буквенно-цифровой идентификатор объекта контекста на
		/// клиенте.
		/// </summary>
		bool ShouldGenerateAlphanumericId { get; }
	}
}
