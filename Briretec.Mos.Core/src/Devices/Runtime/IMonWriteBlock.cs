/*
 * Write block contract: values held in an array middleman, results set for all items at once or
 * for one index, each with a UTC time, and a kind of Tag or Command.
 */
using System;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public interface IMonWriteBlock : IMonAwaitingItemData
    {
        void SetResults(MonRuntimeValueStatus status, DateTime utcTime);

        void SetCertainResult(int index, MonRuntimeValueStatus status, DateTime utcTime);

        void InvokeCallback(IMonRuntimeDeviceBase owner);

        bool AwaitExecution { get; set; }

        bool HasErrors { get; }

        object AwaitExecutionParameter { get; set; }

        MonWriteBlockKind Kind { get; }

        MonArrayMiddleman<object> Values { get; }
    }
}
