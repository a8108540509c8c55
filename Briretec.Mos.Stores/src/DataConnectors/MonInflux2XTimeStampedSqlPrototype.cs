/*
 * Prototype for the Influx2X timestamped SQL requester; it adds the creation step and connector
 * type to the shared SQL requester copying.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors
{
  [MonAutoPrototype]
  public class MonInflux2XTimeStampedSqlPrototype : MonTimeStampedSqlPrototype<MonInflux2XTimeStampedSql>, IMonInflux2XTimeStampedSqlPrototype
  {
    public MonInflux2XTimeStampedSqlPrototype(MonInflux2XTimeStampedSql original, MonPrototypeSettings settings) : base(original, settings)
    {

    }

    /// <summary>
    /// Newtonsoft calls this private constructor when deserialising, then fills the public settable
    /// properties from the JSON.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    private MonInflux2XTimeStampedSqlPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes,
      MonPrototypeSettings settings)
      : base(originalId, childPrototypes, settings)
    {

    }

    protected override MonInflux2XTimeStampedSql CreateObject(IMonDatabaseChannel owner, MonTextId newId, MonInstanceOptions options)
    {
      // The owner must implement IMonDeviceBaseInternal, or the cast throws InvalidCastException.
      return ((IMonDeviceBaseInternal)owner).CreateSubDevice<MonInflux2XTimeStampedSql>(newId, options);
    }

    public override MonConnectorType ConnectorType => MonConnectorType.Influx2X;
  }
}
