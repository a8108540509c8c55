/*
 * Root of the group action hierarchy. PerformGroupAction walks a group tree and calls ModifyItem
 * on the items of each node. Derived classes override ModifyItem and call base first, so the
 * changes of every level apply. Settings are prepared once, with the target's context, before the
 * walk begins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.GroupActions
{
    public abstract class MonGroupActionBase<TNodeId, TNode, TItemId, TItem, TPreparedSettings, TSettings>
        where TNodeId : MonIdBase
        where TNode : IMonContextDependent, IMonHierarchicalNode<TNode>, IMonHierarchicalNode<TItem>, IMonUniqueObject<TNodeId>
        where TItemId : MonIdBase where TItem : IMonTrackingObject, IMonUniqueObject<TItemId>
        where TPreparedSettings : IMonPreparedGroupActionSettings<TSettings>
        where TSettings : IMonGroupActionSettingsBase
    {
        public virtual void ModifyItem(TItem item, TPreparedSettings preparedSettings)
        {
        }


        public void PerformGroupAction(TNode target, TPreparedSettings settings, IList<MonConcurrencyCheck> concurrencyChecks)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            settings.Prepare(target.Context);

            var index = 0;

            // Without subgroups the predicate is true for every node other than target and is
            // passed as the exclusion predicate; with subgroups it stays null.
            Func<TNode, bool>? excludePredicate = null;
            if (!settings.Settings.ApplyToSubgroups)
            {
                excludePredicate = (TNode n) => !ReferenceEquals(target, n);
            }

            MonTreeUtils.DepthFirstAction(
                MonTreeTraversalOrder.PreOrder,
                target,
                node => ((IMonHierarchicalNodeInternal<TNodeId, TNode>)node).Collection,
                node =>
                {
                    // One concurrency check is consumed per visited node, in pre-order; having
                    // fewer checks than visited nodes throws MonConcurrentAccessException.
                    if (index >= concurrencyChecks.Count)
                    {
                        throw new MonConcurrentAccessException();
                    }

                    MonConcurrencyCheck check = concurrencyChecks[index];
                    IMonObjectCollection<TItemId, TItem>? collection = ((IMonHierarchicalNodeInternal<TItemId, TItem>)node).Collection;
                    // A Skip entry leaves this node's items untouched but still advances the
                    // index, which keeps the later checks aligned with the later nodes.
                    if (check != MonConcurrencyCheck.Skip)
                    {
                        if (collection == null)
                        {
                            throw new MonConcurrentAccessException();
                        }

                        collection.ThrowOrCheckConcurrency(check.Index, check.Uid);
                        // Index is the last item position to modify, inclusive: an Index of 2
                        // modifies the first three items, at positions 0, 1 and 2.
                        foreach (TItem item in collection.Take(check.Index + 1))
                        {
                            ModifyItem(item, settings);
                        }
                    }

                    index++;
                },
                excludePredicate);
        }
    }
}
