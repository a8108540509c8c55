namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	/// <summary>
	///		Provides internal access to raising debug stage events.
	/// </summary>
	internal interface IMonRequesterHistoryServiceInternal : IMonRequesterHistoryService
	{
		/// <summary>
		///		Raises the debug stage event.
		/// </summary>
		/// <param name="args">The event arguments.</param>
		void RaiseDebugStageEvent(MonDebugStageEventArgs args);
	}
}
