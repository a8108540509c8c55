/*
 * Snapshots a requester's request settings (priority, status and timestamp settings) into a
 * prototype and writes them back onto new objects. The copy constructor reads the settings from an
 * existing requester. Fill runs on a newly created object and assigns the same settings after the
 * base class has filled its own part, so these values are the last ones written. The id-based
 * constructor leaves the settings at their defaults, so they must be set on the prototype before
 * Fill runs.
 */
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Stores.DataConnectors
{
    [MonAutoPrototype]
    public abstract class MonAbstractRequesterPrototype<TOwner, TOrigin> :
        MonCapacityDevicePrototype<TOwner, TOrigin>, IMonAbstractRequesterPrototype
        where TOwner : IMonAbstractConnectorChannel
        where TOrigin : IMonAbstractRequester
    {
        protected MonAbstractRequesterPrototype(TOrigin original, MonPrototypeSettings settings)
          : base(original, settings)
        {
            Priority = original.Priority;
            StatusUsage = original.StatusUsage;
            StatusName = original.StatusName;
            TimestampUsage = original.TimestampUsage;
            TimestampName = original.TimestampName;
            TimestampTimeZone = original.TimestampTimeZone;
            TimestampOptions = original.TimestampOptions;
        }

        /// <summary>
        /// Takes no settings values: Priority starts at 0, the enums at their zero values and the
        /// strings at null until assigned.
        /// </summary>
        protected MonAbstractRequesterPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : 
            base(originalId, childPrototypes, settings)
        {

        }

        protected override void Fill(TOrigin newObject)
        {
            base.Fill(newObject);
            newObject.Priority = Priority;
            newObject.StatusUsage = StatusUsage;
            newObject.StatusName = StatusName;
            newObject.TimestampUsage = TimestampUsage;
            newObject.TimestampName = TimestampName;
            newObject.TimestampTimeZone = TimestampTimeZone;
            newObject.TimestampOptions = TimestampOptions;
        }

        public int Priority { get; set; }
        public MonStatusUsage StatusUsage { get; set; }
        public string StatusName { get; set; }
        public MonTimestampUsage TimestampUsage { get; set; }
        public string TimestampName { get; set; }
        public string TimestampTimeZone { get; set; }
        public MonTimestampOptions TimestampOptions { get; set; }

        /// <summary>
        /// Each concrete prototype reports the kind of connector it builds for.
        /// </summary>
        public abstract MonConnectorType ConnectorType { get; }
    }
}
