/*
 * Serves history for a requester device: it creates readers bound to itself, the owner and the
 * cycle prototype, and relays debug stage events to subscribers.
 */
namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  using System;
  using Briretec.Mos.Core.Devices;
  using Briretec.Mos.Core.Devices.Runtime;
  using Briretec.Mos.Core.Devices.Runtime.Services;
  using Briretec.Mos.Core.Runtime;
  using Briretec.Mos.Core.Runtime.History;
  using Briretec.Mos.Core.Utils;
  using Briretec.Mos.Stores.DataConnectors;
  using Briretec.Common;

  internal class MonRequesterHistoryService<TPrototype>: MonCycleService<TPrototype>, IMonRequesterHistoryServiceInternal, IMonRequesterHistoryService
    where TPrototype : IMonAbstractRequesterPrototype
  {
    public event EventHandler<MonDebugStageEventArgs> DebugStage;

    public MonRequesterHistoryService(IMonRuntimeDevice<TPrototype> owner)
      : base(owner)
    {
    }

    public IMonHistoryReaderBase GetReader()
    {
      // Every call creates a new reader, so callers never share one.
      return new MonRequesterHistoryReader(this, Owner, CyclePrototype);
    }

    public void RaiseDebugStageEvent(MonDebugStageEventArgs args)
    {
      // With no subscribers this does nothing; handlers run synchronously on the caller's thread.
      this.DebugStage?.Invoke(this, args);
    }
  }
}
