/*
 * Applies a prepared group action to the items of a group, and optionally to the items of all its
 * subgroups. Subclasses say how to list a group's child groups and items for a given generation,
 * and what to do to each item. PerformGroupAction prepares the settings once against the target's
 * context, then visits the groups.
 */
using System;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.GroupActions
{
    public abstract class MonGroupActionBase<TGroup, TItem, TPreparedSettings, TSettings>
        where TGroup : IMonContextDependent
        where TPreparedSettings : IMonPreparedGroupActionSettings<TSettings>
        where TSettings : IMonGroupActionSettingsBase
    {
        public abstract TGroup[] GetGroups(TGroup group, long generation);

        public abstract TItem[] GetItems(TGroup group, long generation);

        /// <summary>
        /// The default does nothing, so a subclass that does not override it changes no item.
        /// </summary>
        public virtual void ModifyItem(TItem item, TPreparedSettings preparedSettings)
        {
        }
        
        /// <param name="generation">generation to use with Get group and Get items calls</param>
        public void PerformGroupAction(TGroup target, TPreparedSettings settings, long generation)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            // Preparation happens once, before any item is touched, and every item then shares the
            // same prepared settings.
            settings.Prepare(target.Context);

            if (settings.Settings.ApplyToSubgroups)
            {
                // Pre-order traversal: a group's own items are modified before those of its child
                // groups, and GetGroups supplies the children.
                MonTreeUtils.DepthFirstAction(MonTreeTraversalOrder.PreOrder, target, x => GetGroups(x, generation),
                    x =>
                    {
                        foreach (TItem item in GetItems(x, generation))
                        {
                            ModifyItem(item, settings);
                        }
                    });
            }
            else
            {
                foreach (TItem item in GetItems(target, generation))
                {
                    ModifyItem(item, settings);
                }  
            }
        }
    }
}
