/*
 * Runtime counterpart of an expression group. Its run and stop steps do nothing. It places the
 * group under the scripts access category and presents it as a folder in the OPC UA address space.
 */
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Scripts.Runtime
{
	public sealed class MonRuntimeExpressionGroup : MonRuntimeObject<MonExpressionGroup, MonExpressionGroupPrototype, MonRuntimeInfo>, IMonRuntimeOpcUaOrganize
	{
		internal MonRuntimeExpressionGroup([NotNull] MonExpressionGroup creator)
			: base(creator)
		{
		}

		protected override void RunCore(bool isStarting)
		{
		}

		protected override void DeadCore(bool isStopping)
		{
		}

		#region Implementation of IMonRuntimeAccessControl

		public override MonClientAccessCategory Category
		{
			get { return MonClientAccessCategory.Scripts; }
		}

		#endregion

		#region Implementation of IMonRuntimeOpcUaOrganize

		public MonOpcUaOrganizeType OrganizeType
		{
			get { return MonOpcUaOrganizeType.Folder; }
		}

		#endregion
	}
}
