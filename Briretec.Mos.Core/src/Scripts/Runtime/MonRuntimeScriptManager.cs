/*
 * Runtime counterpart of the script manager. It is organized as an OPC UA folder and reported
 * under the scripts access category.
 */
using System.Collections.Concurrent;
using Jint.Native;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Scripts.Runtime;

namespace Briretec.Mos.Core.Scripts.Runtime {
	public sealed class MonRuntimeScriptManager : MonRuntimeManager<MonScriptManager, MonManagerPrototype<MonScriptManager>, MonRuntimeInfo>, IMonRuntimeOpcUaOrganize {
		/// <summary>
		/// The dictionary is static, so it is shared by every instance and every thread, and it
		/// maps string keys to script values.
		/// </summary>
		internal static readonly ConcurrentDictionary<string, JsValue> Bundle = new ConcurrentDictionary<string, JsValue>();


		internal MonRuntimeScriptManager(MonScriptManager creator) : base(creator) {
		}

		/// <summary>
		/// After the base cleanup the shared bundle is cleared, and because the dictionary is
		/// static this empties it for every instance.
		/// </summary>
		protected override void DeadCore(bool isStopping) {
			base.DeadCore(isStopping);
			Bundle.Clear();
		}

		public override MonClientAccessCategory Category => MonClientAccessCategory.Scripts;
		public MonOpcUaOrganizeType OrganizeType => MonOpcUaOrganizeType.Folder;
	}
}
