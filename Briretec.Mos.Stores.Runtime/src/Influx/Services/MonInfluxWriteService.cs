/*
 * Writes tag values to Influx as one line-protocol message per write block; command execution is
 * not supported. Each value becomes a line-protocol long, double, boolean or string inside a point
 * that carries the address's tags and field key at one shared UTC timestamp. The message is sent
 * through the driver that the owner's client service returns for the cycle prototype. Statuses are
 * set to Bad first and switched to None only after the write returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Runtime.Influx.Driver;
using Briretec.Mos.Stores.Runtime.Influx.Driver.LP;
using Newtonsoft.Json;
using MonInfluxPrototype = Briretec.Mos.Stores.Influx.MonInfluxConnectorPrototype;
using MonInfluxTagAddressPrototype = Briretec.Mos.Stores.Influx.DataAddresses.MonInfluxConnectorTagAddressPrototype;
using MonInfluxKey = Briretec.Mos.Stores.Influx.DataAddresses.MonInfluxConnectorTagAddressKey;
using MonInfluxUtils = Briretec.Mos.Stores.Influx.DataAddresses.MonInfluxConnectorUtils;

namespace Briretec.Mos.Stores.Runtime.Influx.Services
{
	/// <summary>
	/// Serves write data.
	/// </summary>
	public class MonInfluxWriteService :
		MonAggregatedCountWriteService<
			MonInfluxConnectorBundle, MonInfluxPrototype,
			MonAggregatedCount, MonUnit, MonInfluxTagAddressPrototype, MonInfluxTagAddressPrototype
		>
	{
		public MonInfluxWriteService([NotNull] IMonRuntimeDevice<MonInfluxPrototype> owner) : base(owner)
		{ }
		//COMMANDS:
		protected override Task ExecuteCommandCoreAsync(
			MonInfluxConnectorBundle driver, MonCommandWriteBlock block, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
		{
			throw new NotSupportedException();
		}


		//TAGS:
		protected override async Task WriteTagsCoreAsync(
			MonInfluxConnectorBundle driver, MonTagWriteBlock<MonAggregatedCount, MonInfluxTagAddressPrototype> block, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
		{
			// One timestamp serves both the points and the result statuses, so they all share the
			// same instant.
			DateTime now = DateTime.UtcNow;

			List<MonLineProtocolMessageElement> elements = new List<MonLineProtocolMessageElement>(block.Addresses.Count);

			// Values with no line-protocol form (NaN, infinity, a null string) are left out of the request, so the
			// others are still written; they end Bad.
			List<int> unwritable = new List<int>();

			for(int i = 0; i < block.Addresses.Count; i++)
			{
				object value = block.Values[i];

				MonInfluxTagAddressPrototype address = block.Addresses[i];

				IMonInfluxLpValue lpValue;

				if(MonMosUtils.IsNumeric(value))
				{
					// Integral numbers become longs and the rest become doubles; for example, 3 is
					// written as long 3 and 2.5 as double 2.5.
					if(MonMosUtils.IsInteger(value))
					{
						lpValue = new MonInfluxLpLong(Convert.ToInt64(value));
					}
					else
					{
						lpValue = new MonInfluxLpDouble(Convert.ToDouble(value));
					}
				}
				else if(value is bool boolean)
				{
					lpValue = new MonInfluxLpBoolean(boolean);
				}
				else if(value is string str)
				{
					lpValue = new MonInfluxLpString(value.ToString());
				}
				else if(value is DateTime date)
				{
					// JSON serialization of a DateTime yields a quoted string, and the Substring
					// call drops the first and last characters, the quotes; for example, a
					// 22-character result keeps its 20 inner characters.
					string serialized = JsonConvert.SerializeObject(value);
					serialized = serialized.Substring(1, serialized.Length - 2);
					lpValue = new MonInfluxLpString(serialized);
				}
				else
				{
					// Any other value type aborts the whole block, and nothing from it is sent.
					throw new NotSupportedException();
				}

				// Results are set to Bad before anything is sent, so they stay Bad if the write
				// throws.
				block.SetResults(
					MonValueStatus.Bad,
					now);

				if(!lpValue.TryGetLpString(out _))
				{
					// The index is kept so this value can be set back to Bad after the blanket
					// None below.
					unwritable.Add(i);
					continue;
				}

				// The value is stored under the address's FieldKey, timestamped with the shared
				// instant.
				MonInfluxLpVariable lpElement = new MonInfluxLpVariable(now, address.FieldKey, lpValue);

				// Point tags are built from the key and value pairs of the address key.
				MonLineProtocolMessageElement lineProtocolMessageElement =
					new MonLineProtocolMessageElement(
							MonInfluxUtils.GetAddressKey(address)
								.Select(x => new MonInfluxLpCustomTag(x.TagKey, x.TagValue))
								.ToArray(),
							null,
							new[] { lpElement }
					);

				elements.Add(lineProtocolMessageElement);
			}

			// The driver used for the write is looked up from the owner's MonInfluxClientService
			// for the cycle prototype.
			MonInfluxDbDriver driverService = Owner.GetService<MonInfluxClientService>().Get(CyclePrototype);

			MonLineProtocolMessage lineProtocolMessage =
				new MonLineProtocolMessage(CyclePrototype.Measurement, elements);

			// Database, measurement and retention policy all come from the cycle prototype.
			await driverService.WritePointsAsync(cancellationToken, CyclePrototype.Database, CyclePrototype.Measurement, CyclePrototype.RetentionPolicy, lineProtocolMessage).ConfigureAwait(false);

			// Order matters: the blanket None comes first and the skipped indexes are then set
			// back to Bad. With three values where index 1 is NaN, the statuses end as None, Bad,
			// None.
			block.SetResults(MonValueStatus.None, now);
			unwritable.ForEach(i => block.SetCertainResult(i, MonValueStatus.Bad, now));
		}

		//SERVICE:
		protected override bool ShouldPriorGrouping(MonInfluxPrototype proto) => false;

		/// <summary>
		/// Because the prior key is always the same MonUnit, grouping depends only on the
		/// aggregation.
		/// </summary>
		protected override MonAggregatedCount CreateGroupKey(MonUnit priorKey, MonAggregatedCount aggregation) => aggregation;

		protected override MonUnit GetPriorGroupKey(MonInfluxTagAddressPrototype prototype) => MonUnit.Instance;

		/// <summary>
		/// Each address serves as its own aggregation key.
		/// </summary>
		protected override MonInfluxTagAddressPrototype GetAggregationKey(MonInfluxTagAddressPrototype prototype) => prototype;
	}
}
