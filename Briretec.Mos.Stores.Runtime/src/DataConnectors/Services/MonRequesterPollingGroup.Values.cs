using System;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// How the values a reader gives are taken for the addresses of the group.
    /// </summary>
    public partial class MonRequesterPollingGroup<TDevice, TAddress>
    {
        /// <summary>
        /// Takes the value of the current row (or token) for the address by its cursor mode: First
        /// takes the first one, All takes every one, ByIndex the one at the row index (any when
        /// the index is negative), Last and ByIndexOrLast remember each one until the poll ends.
        /// The status and the timestamp come from their columns when used, else the status is
        /// good and the time is the start of the poll.
        /// </summary>
        private static void ProcessValue(
            IMonDataReader<(MonPollingAddressInfo Info, MonConnectorAddressHandle Handle)> reader,
            string valuePath,
            TAddress address,
            int valueIndex,
            DateTime start,
            MonStatusUsage statusUsage,
            string statusName,
            MonTimestampUsage timestampUsage,
            string timestampName,
            MonTimestampOptions timestampOptions,
            TimeZoneInfo timeZone,
            MonDataSetAddressCursorMode cursorMode,
            int rowIndex,
            MonConnectorAddressHandle handle,
            MonPollingAddressInfo info,
            MonAddressValueSetKeyedCollection<TAddress> values)
        {
            if (handle.IsCompleted)
            {
                return;
            }

            // A row before the wanted index only moves the cursor.
            var position = handle.CurrentIndex++;
            if (cursorMode == MonDataSetAddressCursorMode.ByIndex && rowIndex >= 0 && position != rowIndex)
            {
                return;
            }

            MonValueStatus status = MonValueStatus.Good;
            if (statusUsage == MonStatusUsage.FieldValue)
            {
                status = reader.TryGetStatus(statusName, out var read) && read.HasValue ? read.Value : MonMosUtils.InvalidStatus;
            }

            var time = start;
            if (timestampUsage == MonTimestampUsage.FieldValue &&
                !reader.TryGetUtcTimestamp(timestampName, timestampOptions, timeZone, out time))
            {
                time = start;
                status = MonMosUtils.InvalidTimestamp;
            }

            var state = reader.TryGetValue(valuePath, address.DataType, valueIndex, out var value)
                ? MonRawValueState.FromValue(address.DataType, false, value, status, time)
                : MonRawValueState.CreateWithoutValue(address.DataType, MonValueStatus.BadNoData, time);

            switch (cursorMode)
            {
                case MonDataSetAddressCursorMode.First:
                case MonDataSetAddressCursorMode.ByIndex:
                    values.AddOrUpdate(address, state, info);
                    handle.IsCompleted = true;
                    break;
                case MonDataSetAddressCursorMode.ByIndexOrLast:
                    if (position == rowIndex)
                    {
                        values.AddOrUpdate(address, state, info);
                        handle.IsCompleted = true;
                    }
                    else
                    {
                        handle.LastValue = state;
                    }

                    break;
                case MonDataSetAddressCursorMode.Last:
                    handle.LastValue = state;
                    break;
                case MonDataSetAddressCursorMode.All:
                    values.AddOrUpdate(address, state, info);
                    handle.LastValue = state;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(cursorMode), cursorMode, null);
            }
        }

        /// <summary>
        /// Ends the poll for an address that took no final value: Last and ByIndexOrLast take the
        /// last value seen, All keeps what it took; an address that saw no value gets no data.
        /// </summary>
        private static void CompleteProcessValue(
            MonPollingAddressInfo info,
            MonStatusUsage statusUsage,
            MonDataSetAddressCursorMode cursorMode,
            TAddress address,
            DateTime start,
            MonAddressValueSetKeyedCollection<TAddress> values)
        {
            var handle = (MonConnectorAddressHandle) info.AddressInfo.Handle;
            if (handle.IsCompleted)
            {
                return;
            }

            handle.IsCompleted = true;

            if (cursorMode == MonDataSetAddressCursorMode.All && handle.LastValue != null)
            {
                return;
            }

            if ((cursorMode == MonDataSetAddressCursorMode.Last || cursorMode == MonDataSetAddressCursorMode.ByIndexOrLast) && handle.LastValue != null)
            {
                values.AddOrUpdate(address, handle.LastValue, info);
                return;
            }

            values.AddOrUpdate(address, MonRawValueState.CreateWithoutValue(address.DataType, MonValueStatus.BadNoData, start), info);
        }
    }
}
