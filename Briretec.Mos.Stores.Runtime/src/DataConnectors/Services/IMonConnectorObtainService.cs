using Briretec.Mos.Core.Devices.Runtime.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	/// <summary>
	///		Provides client address space services.
	/// </summary>
	public interface IMonConnectorObtainService : IMonObtainServiceBase
	{
		/// <summary>
		///		Gets the variable space.
		/// </summary>
		IMonVariableObtainer GetVariableSpace();
	}
}
