namespace Briretec.Mos.Core.Runtime
{
	using Briretec.Mos.Core.Alarming;
	using Briretec.Mos.Core.Channels;
	using Briretec.Mos.Core.DataAddress;
	using Briretec.Mos.Core.DataItems;
	using Briretec.Mos.Core.DataModel;
	using Briretec.Mos.Core.Drivers;
	using Briretec.Mos.Core.Diagnostics;
	using Briretec.Mos.Core.Editors;
	using Briretec.Mos.Core.Expressions;
	using Briretec.Mos.Core.Jobs;
	using Briretec.Mos.Core.Log;
	using Briretec.Mos.Core.ObjectModel;
	using Briretec.Mos.Core.Triggers;
	using Briretec.Mos.Core.Utils;
	using Briretec.Mos.Core.Properties;
	using Briretec.Mos.Core.OpcUa.Nodes;

	/// <summary>
	/// Runtime wrapper for a manager; starting and stopping do nothing beyond what the base class
	/// does.
	/// </summary>
	public class MonRuntimeManager<TManager, TPrototype, TRTInfo> : MonRuntimeObject<TManager, TPrototype, TRTInfo>,
		IMonRuntimeManager
		where TManager : IMonManager
		where TPrototype : MonManagerPrototype<TManager>
		where TRTInfo : MonRuntimeInfo
	{
		internal MonRuntimeManager([NotNull]TManager creator) 
			: base(creator)
		{

		}

		/// <summary>
		/// Runs the core run time operation.
		/// </summary>
		/// <param name="isStarting">
		/// If set to <c>true</c> [is starting].
		/// </param>
		protected override void RunCore(bool isStarting)
		{ }

		/// <param name="isStopping">
		/// If set to <c>true</c> [is stopping].
		/// </param>
		protected override void DeadCore(bool isStopping)
		{ }
	}
}
