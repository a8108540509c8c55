/*
 * Writes tag values to SQL tables in column layout and batches addresses into aggregates keyed by
 * their column set. The overrides here set the grouping rules: each address is keyed by its column
 * set and starts as an aggregate of count one. Aggregates are combined, and a batch is checked
 * against the device's maximum write count. For each block, WriteTagsCoreAsync builds a column
 * template and the captured values, gets query text from the requester query service and passes it
 * to the driver, then marks the block Good.
 */
namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;
  using Briretec.Mos.Core.Collections;
  using Briretec.Mos.Core.DataSources;
  using Briretec.Mos.Core.Devices;
  using Briretec.Mos.Core.Devices.Runtime;
  using Briretec.Mos.Core.Devices.Runtime.Services;
  using Briretec.Mos.Core.Utils;
  using Briretec.Mos.Stores.DataConnectors;
  using Briretec.Mos.Stores.DataConnectors.Addresses;

  /// <summary>
  /// Only tag writes are handled; command writes, prior group keys and subtraction all throw
  /// NotSupportedException.
  /// </summary>
  public class MonColumnarWriteService<TPrototype>: MonAggregatedWriteService<MonDbConnectorDriverBase, TPrototype, (MonValueCollection<string> Prototype, MonRequesterAggregate Aggregate), MonValueCollection<string>, IMonColumnarAddressPrototype, MonColumnSet, MonRequesterAggregateBase>
    where TPrototype : IMonAbstractRequesterPrototype
  {
    public MonColumnarWriteService(IMonRuntimeDevice<TPrototype> owner)
      : base(owner)
    {
    }

    protected override Task ExecuteCommandCoreAsync(MonDbConnectorDriverBase driver, MonCommandWriteBlock block, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
    {
      throw new NotSupportedException();
    }

    protected override async Task WriteTagsCoreAsync(MonDbConnectorDriverBase driver, MonTagWriteBlock<(MonValueCollection<string> Prototype, MonRequesterAggregate Aggregate), IMonColumnarAddressPrototype> block, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
    {
      // Capabilities for the cycle's connector type shape both the column template and the
      // captured set. If the block key has neither prototype nor aggregate, the groups below fall
      // back to one group made from only the first address and value.
      var capabilities = MonConnectorCapabilities.Find(this.CyclePrototype.ConnectorType);

      // Compute column template
      IEnumerable<(MonColumnSet, IEnumerable<(IMonColumnarAddressPrototype, object)>)> groups = block.Key.Prototype == null && block.Key.Aggregate == null
        ? new (MonColumnSet, IEnumerable<(IMonColumnarAddressPrototype, object)>)[] { (block.Addresses[0].GetAddressKeyOrEmpty(), new[] { (block.Addresses[0], block.Values[0]) }) }
        : block.Key.Aggregate.Groups;
      // Column counts come from every group's column set and addresses, and the same counts feed
      // both the template and the captured set so that they match.
      var counted = MonTemplateColumnCollection.CountColumns(
        groups.Select(x => (x.Item1, x.Item2.Select(y => y.Item1))));
      var template = new MonTemplateColumnCollection(this.CyclePrototype.TimestampName, this.CyclePrototype.StatusName, capabilities, counted);
      // Key and field columns are split out of the template and passed separately to the query
      // options.
      var keys = template.Where(x => x.IsKey).ToArray();
      var fields = template.Where(x => x.IsField).ToArray();

      // Create captured value set
      var timeZone = this.Owner.GetService<IMonTimeZoneService>().TimeZone;
      var captured = MonTemplateGroupCollection.Create(groups, counted, capabilities, x => x.Item1, x => x.Item2);

      // Join query
      var service = this.Owner.GetService<IMonRequesterQueryService>();
      var syntax = this.Owner.Gcs.ChannelPrototype<IMonAbstractConnectorChannelPrototype>().GetSyntaxOptions();
      var device = this.CyclePrototype;
      var sqlDevice = device as IMonSqlRequesterPrototype;
      MonSqlQueryOptions rw;
      // Only SQL requester prototypes can be written; any other prototype throws before the driver
      // is reached.
      if(sqlDevice != null)
      {
        var channel = this.Owner.Gcs.ChannelPrototype<IMonDatabaseChannelPrototype>();
        rw = new MonSqlQueryOptions("da-write", template, keys, fields, captured, sqlDevice.Limit, channel.Database, sqlDevice.Schema, sqlDevice.TableName, sqlDevice.SortOrder, timeZone, syntax, device.TimestampOptions);
      }
      else
      {
        throw new InvalidOperationException("Unknown prototype");
      }
      // The two items returned by the query service go to the driver together with the options
      // that produced them.
      var rwSets = service.GetOrAddQueryText(this, rw, null, false, true);

      // Execute SQL and write values
      var started = DateTime.UtcNow;
      // The start time is taken before the write, so successful results carry the request's start
      // rather than its end.
      try
      {
        await driver.WriteDataAsync(rw, rwSets.Item1, rwSets.Item2, device.RequestTimeout, cancellationToken).ConfigureAwait(false);
        block.SetResults(MonValueStatus.Good, started);
      }
      catch(OperationCanceledException err)
      {
        // If the caller's token was cancelled, cancellation propagates as is; any other
        // cancellation is reported as a failed block with TimeoutError status.
        cancellationToken.ThrowIfCancellationRequested();
        throw new MonWriteBlockFailedException("The request could not be completed due to a timeout.", err, MonValueStatus.TimeoutError);
      }
    }

    protected override bool ShouldPriorGrouping(TPrototype proto)
    {
      // Prior grouping is turned off for every prototype.
      return false;
    }

    protected override MonValueCollection<string> GetPriorGroupKey(IMonColumnarAddressPrototype prototype)
    {
      throw new NotSupportedException();
    }

    protected override (MonValueCollection<string> Prototype, MonRequesterAggregate Aggregate) CreateGroupKey(MonValueCollection<string> priorKey, MonRequesterAggregateBase aggregation)
    {
      // The aggregation must be a MonRequesterAggregate, or the cast throws InvalidCastException.
      return (priorKey, (MonRequesterAggregate)aggregation);
    }

    protected override MonColumnSet GetAggregationKey(IMonColumnarAddressPrototype prototype)
    {
      return prototype.GetAddressKeyOrEmpty();
    }
    
    protected override bool IsExceed(MonRequesterAggregateBase value, MonRequesterAggregateBase constraint)
    {
      // Only a strictly larger count exceeds the limit: with a maximum of 100, a batch of 100 fits
      // and 101 exceeds.
      return value.Count > constraint.Count;
    }

    protected override MonRequesterAggregateBase Compute(MonColumnSet key, IEnumerable<(IMonColumnarAddressPrototype, object)> addresses)
    {
      // Each address group begins with a count of one, so combined counts track how many groups
      // are in a batch.
      return new MonRequesterAggregate(1, key, addresses);
    }

    protected override MonRequesterAggregateBase Add(MonRequesterAggregateBase a, MonRequesterAggregateBase b)
    {
      var u = (MonRequesterAggregate)a;
      var v = (MonRequesterAggregate)b;
      // Both operands must be MonRequesterAggregate instances, or the casts throw.
      return MonRequesterAggregate.Combine(u, v);
    }

    protected override MonRequesterAggregateBase Subtract(MonRequesterAggregateBase a, MonRequesterAggregateBase b)
    {
      throw new NotSupportedException();
    }

    protected override MonRequesterAggregateBase GetConstraint(TPrototype device)
    {
      // The constraint compared in IsExceed carries the device's maximum count to write.
      return new MonRequesterAggregateConstraint(device.MaxCountToWrite());
    }

    protected override MonRequesterAggregateBase Seed { get { return MonRequesterAggregate.Seed; } }
  }
}
