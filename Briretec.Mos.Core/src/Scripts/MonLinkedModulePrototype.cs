/*
 * Records a module link as a prototype that keeps a weak path to the linked module. The link can
 * then be rebuilt by finding a matching module in the new owner's context.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace

namespace Briretec.Mos.Core.Scripts
{
	public class MonLinkedModulePrototype : MonObjectPrototype<IMonModuleHolder, MonLinkedModule, MonStampId>
	{
		internal MonLinkedModulePrototype([NotNull] MonLinkedModule original, [NotNull] MonPrototypeSettings settings)
			: base(original, settings)
		{
			// The path comes from the linked module, not from the link, so it names what the link
			// points at.
			Path = MonPathUtils.GetObjectWeakPath(original.Module);
		}

		[JsonConstructor]
		private MonLinkedModulePrototype(MonStampId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonWeakPath path)
			: base(originalId, childPrototypes, settings)
		{
			Path = path;
		}

		protected override MonLinkedModule CreateObject(IMonModuleHolder owner, MonStampId newId, MonInstanceOptions options)
		{
			// The module is looked up by similarity to the stored path in the owner's context. If
			// nothing matches, creation fails with an error that names the path's last ID.
			var module = MonPathUtils.FindSimilarObject<MonModule>(Path, owner.Context);

			if (module == null)
				throw new InvalidOperationException(string.Format(Resources.Error_MonLinkedModulePrototype_CreateObject_Unable_to_find_module_with_id___0__, MonPathUtils.LastId(Path)));

			// The holder builds and adds the link through its internal interface.
			return ((IMonModuleHolderInternal)owner).IncludeInternal(module, options);
		}

		public MonWeakPath Path { get; private set; }
	}
}
