using System;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Scripts.Runtime;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace

namespace Briretec.Mos.Core.Scripts
{
	public sealed class MonLinkedModule : MonStampIdObject<IMonModuleHolder, MonRuntimeLinkedModule, MonLinkedModulePrototype>, IMonIndexInfoProvider
	{
		/// <summary>
		/// Serialized name of the Module property.
		/// </summary>
		public const string MODULE_ALIAS = "mod";

		/// <summary>
		/// A linked module has no child items, so a child change notification is never expected and
		/// always throws.
		/// </summary>
		protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
		{
			throw new NotSupportedException();
		}

		public override MonLinkedModulePrototype GetKnownPrototype(MonPrototypeSettings settings)
		{
			return new MonLinkedModulePrototype(this, settings);
		}

		protected override void ResetReferenceHandler(System.Reflection.PropertyInfo propertyInfo)
		{
			base.ResetReferenceHandler(propertyInfo);

			switch (propertyInfo.Name)
			{
				// When the referenced module is reset, this link drops itself from its holder
				// instead of keeping a null module.
				case nameof(Module):
					Parent.Exclude(new[] { this });
					break;
			}
		}

		/// <summary>
		/// A link is named by the stamp of the module it links, so one module is linked to a holder
		/// at most once.
		/// </summary>
		internal MonLinkedModule(IMonContext context, [NotNull] MonModule module, MonInstanceOptions options)
			: base(context, MonStampId.CreateFrom(module), options)
		{
			_module = module;
		}

		// The stored data leaves out the ID of a stamp-ID object: it is the stamp of the module.
		[JsonConstructor]
		private MonLinkedModule(MonStampId id, MonObjectStamp stamp, MonModule module)
			: base(id ?? MonStampId.CreateFrom(module), stamp)
		{
			_module = module;
		}

		#region Runtime

		protected override MonRuntimeLinkedModule GetRuntimeInstanceImpl()
		{
			return new MonRuntimeLinkedModule(this);
		}

		#endregion

		/// <summary>
		/// Gets an <see cref="Module"/>
		/// </summary>
		[JsonProperty(MODULE_ALIAS), MonObjectReference]
		public MonModule Module
		{
			get { return _module; }
		}

		/// <summary>
		/// Marks Module as related to this field, so changes to the field are reported for that
		/// property.
		/// </summary>
		[MonAspectSettings(RelatedProperties = new[] { nameof(Module) })]
		private MonModule _module;
	}
}
