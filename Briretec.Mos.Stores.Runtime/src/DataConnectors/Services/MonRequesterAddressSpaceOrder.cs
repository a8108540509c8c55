namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	/// <summary>
	///		Provides an enumeration of address space orderings used by requesters.
	/// </summary>
	public enum MonRequesterAddressSpaceOrder
	{
		/// <summary>
		///		The data address space.
		/// </summary>
		Data = 0,

		/// <summary>
		///		The variable address space.
		/// </summary>
		Variable = 1
	}
}
