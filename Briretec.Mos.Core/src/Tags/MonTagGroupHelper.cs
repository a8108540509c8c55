/*
 * Applies a chosen set of property changes to the tags of a tag group, and optionally to every
 * subgroup below it. PerformGroupAction checks its arguments, resolves the target device once from
 * its path, then runs ModifyActionCore on the group alone or on each group in a pre-order walk.
 * ModifyActionCore picks tags through MonMosUtils.EarlyThan with the given generation and applies
 * each enabled setting in its own try block. A setting that throws for one tag is skipped, and the
 * rest still run.
 */
using System;
using System.Linq;
using Briretec.Mos.Core.Archive;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.License;

namespace Briretec.Mos.Core.Tags
{
    internal static class MonTagGroupHelper
    {
        private static void ModifyActionCore(
            IMonTagGroup target,
            MonGroupActionSettings settings,
            [CanBeNull] Devices.IMonDeviceBase device,
            long generation)
        {
            // Only the tags returned by MonMosUtils.EarlyThan for this generation are changed.
            var tags = MonMosUtils.EarlyThan<MonTag>(target.Tags, generation, true);
            foreach (var tag in tags)
            {
                // Every catch swallows all exceptions, so a failure on one property of one tag
                // moves straight on to the next setting.
                if (settings.ModifyDevice)
                    try
                    {
                        tag.Device = device;
                    }
                    catch
                    {
                    }

                if (settings.ModifyUpdateRate)
                    try
                    {
                        tag.UpdateRate = settings.UpdateRate;
                    }
                    catch
                    {
                    }

                if (settings.ModifyAccessRights)
                    try
                    {
                        tag.AccessRights = settings.AccessRights;
                    }
                    catch
                    {
                    }

                if (settings.ModifyConverter)
                    try
                    {
                        // A null converter prototype resets the converter instead of setting one.
                        if (settings.ConverterPrototype == null)
                            tag.ResetValueConverter();
                        else
                            tag.SetValueConverter(settings.ConverterPrototype);
                    }
                    catch
                    {
                    }

                if (settings.ModifyChangeTrigger)
                    try
                    {
                        tag.ChangeTrigger = settings.ChangeTrigger;
                    }
                    catch
                    {
                    }
            }
        }

        public static void PerformGroupAction(
            IMonTagGroup target, MonGroupActionSettings settings, long generation)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            if (settings == null)
                throw new ArgumentNullException("settings");

            Devices.IMonDeviceBase device = null;
            // When ModifyDevice is on but DevicePath is null, device stays null, so tags are
            // assigned a null device. The device is resolved once and shared by all groups.
            if (settings.ModifyDevice && settings.DevicePath != null)
                device =
                    (Devices.IMonDeviceBase)
                    MonPathUtils.FindIdenticalObject(settings.DevicePath, target.Context);

            // In pre-order, the target is modified before its subgroups, whose children are read
            // from Groups.
            if (settings.ApplyToSubgroups)
                MonTreeUtils.DepthFirstAction(
                    MonTreeTraversalOrder.PreOrder,
                    target,
                    x => x.Groups.Cast<IMonTagGroup>().ToArray(),
                    x => ModifyActionCore(x, settings, device, generation),
                    null);
            else
                ModifyActionCore(target, settings, device, generation);
        }
    }
}
