/*
 * Group action that changes value converters on items after the inherited per-item changes have
 * run. When the settings ask for a converter change, a null ConverterPrototype resets the item's
 * converter, and any other prototype is set on the item.
 */
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.GroupActions
{
	public abstract class MonConverterGroupAction<TGroup, TItem, TPreparedSettings, TSettings> : MonLocalClientAccessGroupAction<TGroup, TItem, TPreparedSettings, TSettings>
		where TPreparedSettings : IMonPreparedGroupActionSettings<TSettings>
		where TSettings : IMonValueConverterGroupActionSettings, IMonClientPermissionGroupActionSettings, IMonTypedValueObjectGroupActionSettings
		where TGroup : IMonContextDependent, IMonHierarchicalNode<TGroup>, IMonHierarchicalNode<TItem>, IMonUniqueObject<MonTextId>
		where TItem : IMonValueConverterOwner, IMonLocalClientAccessObject, IMonUniqueObject<MonTextId>, IMonTypedValueObject
	{

		public override void ModifyItem(TItem item, TPreparedSettings preparedSettings)
		{
			// Inherited per-item modifications run before the converter step.
			base.ModifyItem(item, preparedSettings);

			if (preparedSettings.Settings.ModifyConverter)
			{
				// Any exception from resetting or setting the converter is caught and dropped, so
				// ModifyItem still returns normally.
				try
				{
					if (preparedSettings.Settings.ConverterPrototype == null)
						item.ResetValueConverter();
					else
						item.SetValueConverter(preparedSettings.Settings.ConverterPrototype);
				}
				catch
				{
				}
			}
		}
	}
}
