using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Converters {
	/// <summary>
	/// Common properties of a value converter and of its prototype; the display text is derived
	/// from the converter settings.
	/// </summary>
	public interface IMonCommonValueConverter : IMonCommonDisplayTextPresenter {
	}
}
