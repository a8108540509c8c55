/*
 * Writes values from scripts to tags addressed by path or by stamp, returning one MonJsValueState
 * per input in input order. Each entry is resolved to a runtime tag, and an entry that fails gets
 * a status code with its given value and the call's shared timestamp. Resolved tags go through
 * WriteSingleOrGetData, and any record it returns is queued. After the loop, WriteBlocks sends the
 * queued records in batches and stores each result at the record's Index, so both steps fill the
 * same results array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts.Runtime.Js;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
    public sealed partial class MonJsRuntime : MonJsDependingObject
    {
        /// <summary>
        /// These status codes are put in a result when a path does not resolve to a tag
        /// (INVALID_PATH) or when a tag has no runtime object (INVALID_TAG_RESOURCE).
        /// </summary>
        private const int INVALID_PATH = -2144075776;
        private const int INVALID_TAG_RESOURCE = -2143420416;

        public MonJsRuntime(IMonRuntimeObject target) : base(target)
        {
        }

        private void WriteBlocks(IEnumerable<MonTagWriteGroupInfo> dataToBlockWriting, MonJsValueState[] results)
        {
            // Records are batched by device runtime, update rate and the base address the device
            // reports for the address. Each batch makes one WriteMultipleTags call on the write
            // service for that address.
            foreach (var grouping in dataToBlockWriting.GroupBy(gi =>
                (gi.DeviceRuntime, gi.UpdateRate, Type: gi.DeviceRuntime.GetBaseAddress(gi.Address))))
            {
                var updateRate = grouping.Key.UpdateRate;
                var indices = grouping.Select(gi => gi.Index);
                var runtimeTags = grouping.Select(gi => gi.TagRuntime);
                var addresses = grouping.Select(gi => gi.Address);
                var values = grouping.Select(gi => gi.Value);

                var groupResults = grouping.Key.DeviceRuntime.GetWriteService(grouping.Key.Type)
                    .WriteMultipleTags(runtimeTags, addresses, values, updateRate);

                // Zip pairs results with indices in order, so the service must return results in
                // the order it received the tags. If the counts differ, the extra items are
                // skipped and their slots keep what they held.
                foreach (var (destinationIndex, result) in indices.Zip(groupResults))
                {
                    results[destinationIndex] = MonJsValueState.CreateFromClr(
                        result.ActualValue,
                        (int)result.Status,
                        result.UtcTime);
                }
            }
        }

        private MonJsValueState[] WriteToTagsByPaths(IMonTagGroup parent, string[] relativePaths, object[] values)
        {
            if (relativePaths == null)
            {
                return null;
            }

            if (relativePaths.Length == 0)
            {
                return Array.Empty<MonJsValueState>();
            }

            // A null values array also lands here, because null never equals the length. With
            // empty paths it is never checked, so ([], null) returns an empty array.
            if (relativePaths.Length != values?.Length)
            {
                throw new ArgumentException(nameof(values));
            }

            var destinationIndex = 0;
            var dataToBlockWriting = new List<MonTagWriteGroupInfo>();
            var results = new MonJsValueState[relativePaths.Length];
            // Taken once so every failure result of this call carries the same time.
            var now = DateTime.UtcNow;

            foreach (var path in relativePaths)
            {
                var tagPath = path.TransformToTagPath(false);
                var value = values[destinationIndex];

                var tag = tagPath.FindSimilarObject<MonTag>(parent);

                if (tag == null)
                {
                    results[destinationIndex] = MonJsValueState.CreateFromClr(value, INVALID_PATH,
                        now);
                    destinationIndex++;
                    continue;
                }

                // The tag exists in the configuration, but the running context holds no runtime
                // object for its stamp.
                if (!Target.RuntimeContext.TryGetObject<MonRuntimeTag>(tag.Stamp, out var runtimeTag))
                {
                    results[destinationIndex] = MonJsValueState.CreateFromClr(value,
                        INVALID_TAG_RESOURCE, now);
                    destinationIndex++;
                    continue;
                }

                // A non-null return is a record for block writing; null means nothing is queued
                // for this slot.
                var recordData = WriteSingleOrGetData(runtimeTag, destinationIndex, value, now, results);

                if (recordData != null)
                {
                    dataToBlockWriting.Add(recordData);
                }

                destinationIndex++;
            }

            // Runs only after every entry is visited, so failures and single writes are already in
            // results when the batched writes fill their slots.
            WriteBlocks(dataToBlockWriting, results);

            return results;
        }

        public MonJsValueState[] WriteToTagsByPaths(string groupPath, string[] relativePaths, object[] values)
        {
            var pathResult = groupPath.TransformToTagGroupPath();
            var context = ((IMonContextDependent)Target.GetCreator()).Context;

            var group = pathResult.FindSimilarObject<IMonTagGroup>(context);

            // An unknown group fails every value with INVALID_PATH without looking at
            // relativePaths. Here values must not be null, or Select throws.
            if (group == null)
            {
                var now = DateTime.UtcNow;

                return values.Select(val => MonJsValueState.CreateFromClr(val, INVALID_PATH, now))
                    .ToArray();
            }

            return WriteToTagsByPaths(group, relativePaths, values);
        }

        public MonJsValueState[] WriteToTagsByPaths(string[] absolutePaths, object[] values)
        {
            var context = ((IMonContextDependent)Target.GetCreator()).Context;
            // Absolute paths are resolved from the context's tag manager, which serves as the root
            // group.
            return WriteToTagsByPaths(context.TagManager, absolutePaths, values);
        }

        /// <summary>
        /// Follows the same rules as the path overload for null, empty and mismatched lengths, but
        /// skips path lookup and resolves each stamp straight to a runtime tag.
        /// </summary>
        public MonJsValueState[] WriteToTagsByStamps(MonObjectStamp[] stamps, object[] values)
        {
            if (stamps == null)
            {
                return null;
            }

            if (stamps.Length == 0)
            {
                return Array.Empty<MonJsValueState>();
            }

            if (stamps.Length != values?.Length)
            {
                throw new ArgumentException(nameof(values));
            }

            var destinationIndex = 0;
            var dataToBlockWriting = new List<MonTagWriteGroupInfo>();
            var results = new MonJsValueState[stamps.Length];
            var now = DateTime.UtcNow;

            foreach (var tagStamp in stamps)
            {
                var value = values[destinationIndex];

                if (!Target.RuntimeContext.TryGetObject<MonRuntimeTag>(tagStamp, out var runtimeTag))
                {
                    results[destinationIndex] = MonJsValueState.CreateFromClr(value,
                        INVALID_TAG_RESOURCE, now);
                    destinationIndex++;
                    continue;
                }

                var recordData = WriteSingleOrGetData(runtimeTag, destinationIndex, value, now, results);

                if (recordData != null)
                {
                    dataToBlockWriting.Add(recordData);
                }

                destinationIndex++;
            }

            WriteBlocks(dataToBlockWriting, results);

            return results;
        }
    }
}
