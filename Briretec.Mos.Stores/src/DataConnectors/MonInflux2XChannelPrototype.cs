/*
 * Prototype for the Influx2X channel; it adds no fields, only creates the concrete
 * MonInflux2XChannel through its owning group and reports a fixed connector type.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors
{
	public class MonInflux2XChannelPrototype :
		MonDatabaseChannelPrototype<IMonInflux2XChannel>,
		IMonInflux2XChannelPrototype
	{
		#region COPY CONSTRUCTORS

		public MonInflux2XChannelPrototype(IMonInflux2XChannel original, MonPrototypeSettings settings)
			: base(original, settings)
		{ }

		/// <summary>
		/// Newtonsoft.Json calls this private constructor when deserializing; unlike the copy
		/// constructor, it reads nothing from an original object.
		/// </summary>
		[JsonConstructor]
		private MonInflux2XChannelPrototype(
			MonTextId originalId,
			IMonObjectPrototype[] childPrototypes,
			MonPrototypeSettings settings)
			: base(originalId, childPrototypes, settings)
		{ }

		#endregion COPY CONSTRUCTORS


		#region OBJECT MODEL
		protected override IMonInflux2XChannel CreateObject(IMonDeviceGroup owner, MonTextId newId, MonInstanceOptions options)
		{
			// The owner must implement IMonDeviceGroupInternal; otherwise the cast throws
			// InvalidCastException.
			return ((IMonDeviceGroupInternal)owner).CreateDeviceInternal<MonInflux2XChannel>(newId, options);
		}
		#endregion OBJECT MODEL


		#region PROPERTIES

		public override MonConnectorType ConnectorType => MonConnectorType.Influx2X;

		#endregion PROPERTIES
	}
}
