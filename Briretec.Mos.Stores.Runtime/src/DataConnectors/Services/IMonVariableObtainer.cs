using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	/// <summary>
	///		Provides access to mutable runtime properties.
	/// </summary>
	public interface IMonVariableObtainer : IMonBaseObtainer
	{
		/// <summary>
		///		Gets a value by its name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="info">The information.</param>
		bool TryGetVariable(string name, out MonVariableInfo info);
	}
}
