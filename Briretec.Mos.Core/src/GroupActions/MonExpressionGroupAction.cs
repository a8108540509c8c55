/*
 * Applies expression group settings to one expression. The base classes first make their data
 * type, strictness and client permission changes, and then this class replaces modules, triggers
 * and the execution queue size according to the settings flags. Module and trigger lists come from
 * MonExpressionPreparedGroupActionSettings, which resolves them once before traversal. Each change
 * block catches and drops its own exceptions, so a failure in one block leaves the later blocks to
 * run for the same item.
 */
using System;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.GroupActions
{
    public sealed class MonExpressionGroupAction : MonLocalClientAccessGroupAction<IMonExpressionGroup, MonExpression, MonExpressionPreparedGroupActionSettings, MonExpressionGroupActionSettings>
    {
        public override void ModifyItem(MonExpression item, MonExpressionPreparedGroupActionSettings preparedSettings)
        {
            base.ModifyItem(item, preparedSettings);

            if (preparedSettings.Settings.ModifyModules)
            {
                try
                {
                    if (preparedSettings.Settings.ClearModules)
                    {
                        // Reset removes every module currently linked, and ModuleIds is then not
                        // consulted.
                        item.Exclude(item.Modules);
                    }
                    else if (preparedSettings.Modules != null)
                    {
                        foreach (MonModule module in preparedSettings.Modules)
                        {
                            // An ArgumentException for one module is dropped and the loop moves on
                            // to the next module; any other exception ends the whole modules
                            // block.
                            try
                            {
                                // Modules already linked are matched by stamp id and skipped, so
                                // rerunning the action adds no duplicates.
                                IMonObjectCollection<MonStampId, MonLinkedModule> collection = ((IMonHierarchicalNodeInternal<MonStampId, MonLinkedModule>)item).Collection;
                                MonStampId id = MonStampId.CreateFrom(module);
                                if (!collection.ContainsId(id))
                                {
                                    item.Include(new[] { module });
                                }
                            }
                            catch (ArgumentException)
                            {
                            }
                        }
                    }
                }
                catch
                {
                    // ignored
                }
            }

            if (preparedSettings.Settings.ModifyTriggers)
            {
                try
                {
                    if (preparedSettings.Settings.ClearTriggers)
                    {
                        item.DeleteTriggers(item.Triggers);
                    }
                    else if (preparedSettings.Triggers != null)
                    {
                        var triggerCollection = ((IMonHierarchicalNodeInternal<MonTextId, IMonExpressionTrigger>)item).Collection;
                        foreach (var prototype in preparedSettings.Triggers)
                        {
                            // A trigger with the prototype's ID is deleted first, so the prototype
                            // replaces it instead of colliding with it; a prototype that is
                            // neither periodic nor data removes the old trigger and adds nothing.
                            var oldTrigger = triggerCollection.GetItemById(prototype.ID);
                            if (oldTrigger != null)
                            {
                                item.DeleteTriggers(new[] { oldTrigger });
                            }

                            if (prototype is MonGroupActionPeriodicTrigger periodicTriggerPrototype)
                            {
                                item.AddPeriodicTrigger(periodicTriggerPrototype.ID, periodicTriggerPrototype.Interval);
                            }
                            else if(prototype is MonGroupActionExpressionDataTrigger dataTriggerPrototype)
                            {
                                // The source path is resolved against the item's own context; when
                                // no similar tag is found, null is passed as the source.
                                MonTag? source = MonPathUtils.FindSimilarObject<MonTag>(dataTriggerPrototype.Source, item.Context);
                                item.AddDataTrigger(dataTriggerPrototype.ID, source);
                            }
                        }
                    }
                }
                catch
                {
                    // ignored
                }
            }

            if (preparedSettings.Settings.ModifyExecutionQueueSize)
            {
                try
                {
                    // The value is set through MonPropertyCallerInfo by property name, not by
                    // assigning the property directly.
                    MonPropertyCallerInfo.Set(item, nameof(item.ExecutionQueueSize), preparedSettings.Settings.ExecutionQueueSize);
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
