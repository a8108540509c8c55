namespace Briretec.Mos.Core.Runtime
{
	using Briretec.Mos.Core.DataAddress;
	using Briretec.Mos.Core.DataModel;
	using Briretec.Mos.Core.ObjectModel;
	using Briretec.Mos.Core.Utils;
	using Briretec.Mos.Core.Properties;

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
