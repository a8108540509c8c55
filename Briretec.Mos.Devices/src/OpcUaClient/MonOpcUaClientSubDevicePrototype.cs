/*
 * Snapshot of an OPC UA client sub-device that records its Priority. It can recreate the
 * sub-device under a primary device and copy the priority back onto it.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.OpcUaClient;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.OpcUaClient
{
    public sealed class MonOpcUaClientSubDevicePrototype : MonOpcUaClientPrototype<MonOpcUaClientPrimaryDevice, MonOpcUaClientSubDevice>, IMonOpcUaClientSubDevicePrototype
    {
        /// <summary>
        /// Captures Priority from the live sub-device when the snapshot is taken.
        /// </summary>
        internal MonOpcUaClientSubDevicePrototype(MonOpcUaClientSubDevice original, MonPrototypeSettings settings) : base(original, settings)
        {
            Priority = original.Priority;
        }

        /// <summary>
        /// Used by JSON deserialization. Priority is not passed here; as a public settable
        /// property, the serializer sets it after construction.
        /// </summary>
        [JsonConstructor]
        private MonOpcUaClientSubDevicePrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) :
            base(originalId, childPrototypes, settings)
        {
        }

        /// <summary>
        /// Creation is delegated to the owning primary device through its internal device
        /// interface.
        /// </summary>
        protected override MonOpcUaClientSubDevice CreateObject(MonOpcUaClientPrimaryDevice owner, MonTextId newId, MonInstanceOptions options)
        {
            return ((IMonDeviceBaseInternal)owner).CreateSubDevice<MonOpcUaClientSubDevice>(newId, options);
        }

        /// <summary>
        /// Base properties are filled first, then Priority is copied.
        /// </summary>
        protected override void Fill(MonOpcUaClientSubDevice newObject)
        {
            base.Fill(newObject);
            newObject.Priority = Priority;
        }

        public int Priority { get; set; }
    }
}
