namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	/// <summary>
	///		Provides a REST-focused columnar data obtainer.
	/// </summary>
	public interface IMonRestDataObtainer : IMonColumnarDataObtainer
	{
		/// <summary>
		///		Gets a value indicating whether we can process CSV-formatted data.
		/// </summary>
		bool HasCsv { get; }
		
		/// <summary>
		///		Gets a value indicating whether we can process JSON-formatted data.
		/// </summary>
		bool HasJson { get; }
		
		/// <summary>
		///		Gets a value indicating whether we can process XML-formatted data.
		/// </summary>
		bool HasXml { get; }
	}
}
