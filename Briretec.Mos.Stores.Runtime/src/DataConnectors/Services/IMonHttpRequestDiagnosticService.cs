using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	/// <summary>
	///		Provides diagnostic information about HTTP requests.
	/// </summary>
	public interface IMonHttpRequestDiagnosticService
	{
		/// <summary>
		///		Gets the last status code.
		/// </summary>
		MonRuntimeStatisticProperty<int> LastStatusCode { get; }
	}
}
