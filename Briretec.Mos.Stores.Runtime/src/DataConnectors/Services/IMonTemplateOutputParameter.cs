namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	/// <summary>
	///		Describes an output parameter produced by a query template.
	/// </summary>
	public interface IMonTemplateOutputParameter
	{
		/// <summary>
		///		Gets the parameter name.
		/// </summary>
		string Name { get; }

		/// <summary>
		///		Gets the parameter value.
		/// </summary>
		object Value { get; }
	}
}
