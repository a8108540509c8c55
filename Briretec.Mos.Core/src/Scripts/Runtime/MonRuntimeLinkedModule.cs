/*
 * Runtime side of a module link. On a snapshot update it resolves the runtime module from the
 * linked module's stamp and subscribes to its code changes, and each change makes the parent
 * expression relink its modules. Stopping removes that subscription.
 */
using System;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Scripts.Runtime
{
	public sealed class MonRuntimeLinkedModule : MonRuntimeObject<MonLinkedModule, MonLinkedModulePrototype, MonRuntimeInfo>
	{
		public MonRuntimeLinkedModule([NotNull] MonLinkedModule creator)
			: base(creator)
		{
		}

		protected override void RunCore(bool isStarting)
		{
		}

		protected override void DeadCore(bool isStopping)
		{
			if (_module != null)
				_module.CodeChanged -= CodeChanged;
		}

		protected override void UpdateSnapshotCore(MonLinkedModule creator, MonLinkedModulePrototype prevPrototype, MonLinkedModulePrototype curPrototype)
		{
			base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

			// The module is resolved once, so later snapshot updates keep the first instance and
			// never subscribe twice.
			if (_module != null)
				return;
			
			if (!RuntimeContext.TryGetObject(creator.Module.Stamp, out _module))
				throw new SomethingWentWrongException("Module");

			_module.CodeChanged += CodeChanged;
		}

		private void CodeChanged(object sender, EventArgs e)
		{
			// Nothing is relinked when the parent is not a runtime expression.
			if (Parent is IMonRuntimeExpression parent)
				parent.LinkModules();
		}

		[CanBeNull]
		public IMonRuntimeModule Module
		{
			get { return _module; }
		}

		private IMonRuntimeModule _module;
	
	}
}
