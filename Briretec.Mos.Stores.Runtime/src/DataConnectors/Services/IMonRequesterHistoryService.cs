using System;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
	/// <summary>
	///		Provides a history interface that is capable of emitting debug information.
	/// </summary>
	public interface IMonRequesterHistoryService
	{
		/// <summary>
		///		Raised during a stage of the operation.
		/// </summary>
		event EventHandler<MonDebugStageEventArgs> DebugStage;
	}
}
