/*
 * Captures a REST channel's settings as a prototype and rebuilds a channel from them. The public
 * constructor copies OperationMode from an existing channel. CreateObject has the owning device
 * group create the new channel, and Fill then copies OperationMode onto it after the base fill.
 * Header prototypes are held as child prototypes and read back through GetHeaders.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Stores.DataConnectors
{
    public class MonRestChannelPrototype : MonEndpointDevicePrototype<MonRestChannel>, IMonRestChannelPrototype
    {
        private MonRestChannelOperationMode _operationMode;

        public MonRestChannelPrototype(MonRestChannel original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            this.OperationMode = original.OperationMode;
        }

        /// <summary>
        /// Json.NET uses this constructor on deserialization; OperationMode is left at its default
        /// here and is set afterwards from the JSON through its public setter.
        /// </summary>
        [JsonConstructor]
        private MonRestChannelPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        protected override MonRestChannel CreateObject(IMonDeviceGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            // The owner must implement IMonDeviceGroupInternal, or this cast throws
            // InvalidCastException.
            return ((IMonDeviceGroupInternal)owner).CreateDeviceInternal<MonRestChannel>(newId, options);
        }

        protected override void Fill(MonRestChannel newObject)
        {
            base.Fill(newObject);

            newObject.OperationMode = this.OperationMode;
        }

        public MonConnectorType ConnectorType
        {
            get
            {
                return MonConnectorType.Rest;
            }
        }

        public IEnumerable<IMonRestSharedHeaderPrototype> GetHeaders()
        {
            // When ChildPrototypes is null this returns an empty sequence rather than null, so
            // callers can enumerate the result directly.
            IEnumerable<IMonRestSharedHeaderPrototype> i = base.ChildPrototypes?.OfType<IMonRestSharedHeaderPrototype>()
                ?? Array.Empty<IMonRestSharedHeaderPrototype>();

            return i;
        }

        public MonRestChannelOperationMode OperationMode { get => _operationMode; set => _operationMode = value; }
    }
}
