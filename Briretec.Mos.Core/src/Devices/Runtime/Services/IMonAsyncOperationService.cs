/*
 * Device service that accepts awaited operations in bulk and raises AwaitingListChanged with
 * MonAwaitingListChangedArgs.
 */
using System;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonAsyncOperationService : IMonDeviceServiceBase
    {
        event EventHandler<MonAwaitingListChangedArgs> AwaitingListChanged;

        void AddOperations(IEnumerable<MonAwaitExecutionItem> asyncStates);
    }
}
