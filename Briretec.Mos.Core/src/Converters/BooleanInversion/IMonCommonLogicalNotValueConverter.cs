namespace Briretec.Mos.Core.Converters.BooleanInversion {
	/// <summary>
	/// Common properties of the logical NOT converter and its prototype; it has no settings.
	/// </summary>
	public interface IMonCommonLogicalNotValueConverter : IMonCommonValueConverter {
	}
}
