/*
 * Captures a Modbus sub-device's settings as a transactional prototype that Json.NET can serialize
 * and that is later turned into a new sub-device. Priority is read from the original at
 * construction and written onto the new object after the base Fill.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;
using MonTransactionalAttribute = Briretec.Mos.Core.Transactions.MonTransactionalAttribute;

namespace Briretec.Mos.Devices.Modbus.SubDevices
{
	[MonTransactional]
	public class MonModbusSubDevicePrototype :
		MonModbusDevicePrototype<IMonModbusDevice, MonModbusSubDevice>,
		IMonSubDevicePrototype
	{
		internal MonModbusSubDevicePrototype([NotNull] MonModbusSubDevice original, MonPrototypeSettings settings) : base(original, settings)
		{
			Priority = original.Priority;
		}

		/// <summary>
		/// Priority is not set here; Json.NET assigns it through the public setter after
		/// construction.
		/// </summary>
		[JsonConstructor]
		private MonModbusSubDevicePrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes,
			MonPrototypeSettings settings)
			: base(originalId, childPrototypes, settings)
		{
		}

		protected override MonModbusSubDevice CreateObject(IMonModbusDevice owner, MonTextId newId,
			MonInstanceOptions options)
		{
			// An owner that does not implement the internal device interface makes this cast throw
			// InvalidCastException.
			return ((IMonDeviceBaseInternal) owner).CreateSubDevice<MonModbusSubDevice>(newId, options);
		}

		protected override void Fill(MonModbusSubDevice newObject)
		{
			base.Fill(newObject);

			newObject.Priority = Priority;
		}

		public int Priority { get; set; }
	}
}
