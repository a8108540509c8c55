/*
 * Exports and imports tags as CSV records. Export walks a tag group and all its subgroups
 * pre-order and writes one record per tag, with the group path taken relative to the exported
 * group. Import resolves or creates the record's group and tag through GetItem. ModifyItem then
 * applies the fields: it looks up the device by a dotted path and parses the address with that
 * device. It also clamps the update rate and sets access, trigger and comment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.CsvAction
{
    public sealed class MonTagCsvAction : MonHistoryObjectCsvAction<
        IMonTagGroup, MonTag, MonTagsCsvImportArgs, MonCsvTag>
    {
        public override MonCsvTag[] ExportCore(IMonTagGroup group)
        {
            // Filled by the visitor below in traversal order, so parent groups' tags come before
            // their subgroups' tags.
            var records = new List<MonCsvTag> { };

            MonTreeUtils.DepthFirstAction(
                MonTreeTraversalOrder.PreOrder, group,
                x => x.Groups.Cast<IMonTagGroup>().ToArray(),
                x =>
                {
                    foreach (var tag in x.Tags)
                    {
                        var record = new MonCsvTag { };
                        // Always passes the exported root rather than the visited group, so paths
                        // in every record are relative to the root.
                        ModifyCsvRecord(record, group, tag);
                        records.Add(record);
                    }
                });

            return records.ToArray();
        }

        protected override void ModifyCsvRecord(
                MonCsvTag record, IMonTagGroup target, MonTag t)
        {
            base.ModifyCsvRecord(record, target, t);

            var groupPath = String.Empty;
            // Tags placed directly in the exported group get an empty group path; deeper ones get
            // a dot-joined path from the root, which GetItem feeds back into GetOrCreateGroup.
            if (t.Parent is MonTagGroup group && target != t.Parent)
            {
                groupPath = MonPathUtils.GetTagGroupRelativePath(target, group, ".");
            }

            var devicePath = String.Empty;
            if (t.Device != null)
            {
                devicePath = MonPathUtils.GetDeviceGroupObviousName(t.Device);
            }

            record.TagGroup = groupPath;
            record.Tag = t.ID.Text;
            record.DeviceGroup = devicePath;
            record.Device = t.Device == null ?
                String.Empty : MonPathUtils.GetDeviceObviousPathWithoutGroup(t.Device, ".");
            // A tag with no address exports an empty string, which import treats as no address.
            record.Address = t.DataAddress == null ?
                String.Empty : t.DataAddress.DisplayText;
            record.UpdateRate = t.UpdateRate;
            record.Access = t.AccessRights;
            record.Comment = t.Comment;
            record.ChangeTrigger = t.ChangeTrigger;
        }

        protected override MonCsvActionItem<MonTag> GetItem(
                IMonTagGroup target, MonTagsCsvImportArgs csvArgs, MonCsvTag record)
        {
            var group = target;
            // An empty group path keeps the tag in the import target; otherwise the dotted path is
            // created as needed.
            if (!String.IsNullOrWhiteSpace(record.TagGroup))
            {
                group = target.GetOrCreateGroup(record.TagGroup, ".");
            }

            var tagId = new MonTextId(record.Tag);
            // Returns the existing tag with this id or creates one; the result tells ModifyItem
            // whether the item is new.
            return group.CreateItemIfNotExist(tagId, id => group.CreateTag(tagId));
        }

        protected override void ModifyItem(
            IMonContext target, MonTag item, MonTagsCsvImportArgs args, MonCsvTag record, bool isNewItem)
        {
            base.ModifyItem(target, item, args, record, isNewItem);

            // Existing tags lose their address and device first, so a record without a device
            // leaves the tag unbound rather than keeping old values.
            if (isNewItem == false)
            {
                item.ResetDataAddress();
                MonPropertyCallerInfo.Set(item, nameof(item.Device), null);
            }

            // This overwrites the record's own device fields, so every imported tag binds to the
            // device given in the arguments.
            if (args.ReplaceDeviceFromCsv)
            {
                record.DeviceGroup = args.DeviceGroup;
                record.Device = args.DevicePath;
            }

            if (!String.IsNullOrWhiteSpace(record.Device))
            {
                var path = new List<MonWeakPathPoint>() { };
                if (!String.IsNullOrWhiteSpace(record.DeviceGroup))
                {
                    path.Add(new MonWeakPathPoint(
                        new MonTextId(record.DeviceGroup), MonObjectType.DeviceGroup));
                }
                // Example: group "G" and device "PLC.Rack" give the points G (device group), PLC
                // and Rack (devices); empty segments from doubled dots are dropped.
                path.AddRange(record.Device.Split(
                        new[] { "." }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => new MonWeakPathPoint(
                        new MonTextId(x), MonObjectType.Device)));

                var device = MonPathUtils.FindSimilarObject<IMonDeviceBase>(
                    new MonWeakPath(path), target.Context.DeviceManager);
                if (device == null)
                {
                    // Rebuilds the dotted text, e.g. "G.PLC.Rack", only for the error message.
                    var devPath = record.Device;
                    if (!String.IsNullOrWhiteSpace(record.DeviceGroup))
                    {
                        devPath = devPath.Insert(0, record.DeviceGroup + ".");
                    }

                    throw new ArgumentException(
                        String.Format(
                            Properties.Resources.Error_MonTagManager_ImportCsv_Unable_to_find_device,
                            devPath));
                }

                MonPropertyCallerInfo.Set(item, nameof(item.Device), device);

                // The address is parsed only when a device was found, because the device does the
                // parsing.
                if (!String.IsNullOrWhiteSpace(record.Address))
                {
                    item.SetDataAddress(
                        device.ParseAddress(record.Address, MonPrototypeSettings.Deep));
                }
            }

            // Clamp to the range 10 to 10800000, with 0 passed through unchanged: 20000000 becomes
            // 10800000, 5 becomes 10, 0 stays 0.
            if (record.UpdateRate > 10800000u)
            {
                MonPropertyCallerInfo.Set(item, nameof(item.UpdateRate), 10800000u);
            }
            else if (record.UpdateRate != 0 && record.UpdateRate < 10)
            {
                MonPropertyCallerInfo.Set(item, nameof(item.UpdateRate), 10u);
            }
            else
            {
                MonPropertyCallerInfo.Set(item, nameof(item.UpdateRate), record.UpdateRate);
            }

            MonPropertyCallerInfo.Set(item, nameof(item.AccessRights), record.Access);
            MonPropertyCallerInfo.Set(item, nameof(item.ChangeTrigger), record.ChangeTrigger);
            // A blank or whitespace-only comment is stored as null.
            MonPropertyCallerInfo.Set(item, nameof(item.Comment), !String.IsNullOrWhiteSpace(record.Comment) ? record.Comment : null);
        }
    }

    /// <summary>
    /// Import options: when ReplaceDeviceFromCsv is set, DeviceGroup and DevicePath replace the
    /// device columns of every record.
    /// </summary>
    public sealed class MonTagsCsvImportArgs : IMonCsvArgs
    {
        public bool ReplaceDeviceFromCsv { get; set; }
        public string DeviceGroup { get; set; }
        public string DevicePath { get; set; }
    }
}
