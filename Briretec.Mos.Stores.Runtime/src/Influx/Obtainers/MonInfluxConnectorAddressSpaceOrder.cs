namespace Briretec.Mos.Stores.Runtime.Influx.Obtainers
{
	/// <summary>
	///		Provides an enumeration of address space orderings that can be processed by an obtainer.
	/// </summary>
	public enum MonInfluxConnectorAddressSpaceOrder
	{
		/// <summary>
		///		The default ordering.
		/// </summary>
		Default
	}
}
