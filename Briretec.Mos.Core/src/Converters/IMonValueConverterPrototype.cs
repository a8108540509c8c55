using System.ComponentModel;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Converters {
	/// <summary>
	/// Prototype of a value converter: it recreates the converter under its owner, and raises
	/// PropertyChanged so that the DisplayText shown can follow edits.
	/// </summary>
	public interface IMonValueConverterPrototype : IMonObjectPrototype, IMonCommonValueConverter, INotifyPropertyChanged {
	}
}
