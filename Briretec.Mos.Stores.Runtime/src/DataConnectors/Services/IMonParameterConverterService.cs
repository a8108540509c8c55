using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	/// <summary>
	///		Provides a connector-specific parameter conversion service.
	/// </summary>
	public interface IMonParameterConverterService
	{
		/// <summary>
		///		Converts the given input value to a database connector-specific parameter object.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="connectorType">The connector type.</param>
		/// <param name="qualifier">The address qualifier.</param>
		/// <returns>The output parameter value that is safe to use with the specific connector.</returns>
		object ValueToParameter(object input, MonConnectorType connectorType, MonConnectorAddressQualifier? qualifier);

		/// <summary>
		///		Converts the given timestamp for use with a database connector-specific parameter object.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="connectorType">The connector type.</param>
		object TimestampToParameter(object input, MonConnectorType connectorType);
	}
}
