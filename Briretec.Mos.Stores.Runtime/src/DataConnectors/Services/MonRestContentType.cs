namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	/// <summary>
	///		Provides an enumeration of REST content types.
	/// </summary>
	public enum MonRestContentType
	{
		/// <summary>
		///		The content type is unknown.
		/// </summary>
		Unknown = 0,

		/// <summary>
		///		CSV-formatted content.
		/// </summary>
		Csv = 1,

		/// <summary>
		///		JSON-formatted content.
		/// </summary>
		Json = 2,

		/// <summary>
		///		XML-formatted content.
		/// </summary>
		Xml = 3
	}
}
