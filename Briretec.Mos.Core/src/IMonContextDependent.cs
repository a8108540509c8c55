using Newtonsoft.Json;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core {
	/// <summary>
	/// Интерфейс (маркер) зависимого от проекта объекта
	/// </summary>
	public interface IMonContextDependent {
		/// <summary>
		/// Контекст проекта
		/// </summary>
		[JsonIgnore, CanBeNull]
		IMonContext Context { get; }
	}
}
