/*
 * Stores a snapshot of a device's OPC UA subscription and monitored-item settings so that new
 * device objects can be built with the same values. The first constructor reads all fourteen
 * settings from an existing device of type TDevice. The second constructor, which builds from an
 * identifier and child prototypes, copies nothing, so every setting keeps its default: zero for
 * the numbers, false for DiscardOldest and the zero member of each enum. Fill runs the base class
 * fill first and then writes the stored settings onto the new device, so a device made from an
 * identifier-only prototype gets those defaults.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.OpcUaClient
{
    /// <summary>
    /// Шаблон объекта устройства ОПС-клиента
    /// </summary>
    /// <typeparam name="TParent">Тип объекта-родителя</typeparam>
    /// <typeparam name="TDevice">Тип создаваемого объекта</typeparam>
    public abstract class MonOpcUaClientPrototype<TParent, TDevice>
        : MonCapacityDevicePrototype<TParent, TDevice>, IMonOpcUaClientDevicePrototype
        where TParent : IMonTrackingObject, IMonContextDependent
        where TDevice : IMonOpcUaClientDevice
    {
        /// <summary>
        /// Every setting uses a plain backing field whose setter stores the value as given, with no
        /// range checks, so zero or negative intervals and counts pass through to the device
        /// unchanged.
        /// </summary>
        private int _publishingInterval;
        public int PublishingInterval
        {
            get => _publishingInterval;
            set { _publishingInterval = value; }
        }

        private int _maxNotificationsPerPublish;
        public int MaxNotificationsPerPublish
        {
            get => _maxNotificationsPerPublish;
            set { _maxNotificationsPerPublish = value; }
        }
        
        private int _keepAliveCount;
        public int KeepAliveCount
        {
            get => _keepAliveCount;
            set { _keepAliveCount = value; }
        }

        /// <summary>
        /// Being a byte, the priority can only hold 0 to 255, and it is carried over without
        /// conversion.
        /// </summary>
        private byte _subscriptionPriority;
        public byte SubscriptionPriority
        {
            get => _subscriptionPriority;
            set { _subscriptionPriority = value; }
        }

        private int _lifetimeCount;
        public int LifetimeCount
        {
            get => _lifetimeCount;
            set { _lifetimeCount = value; }
        }

        private int _sampleInterval;
        public int SampleInterval
        {
            get => _sampleInterval;
            set { _sampleInterval = value; }
        }

        private int _queueSize;
        public int QueueSize
        {
            get => _queueSize;
            set { _queueSize = value; }
        }

        private bool _discardOldest;
        public bool DiscardOldest
        {
            get => _discardOldest;
            set { _discardOldest = value; }
        }

        private MonOpcUaClientDeadbandType _deadbandType;
        public MonOpcUaClientDeadbandType DeadbandType
        {
            get => _deadbandType;
            set { _deadbandType = value; }
        }

        private double _deadbandValue;
        public double DeadbandValue
        {
            get => _deadbandValue;
            set { _deadbandValue = value; }
        }

        private MonOpcUaClientDataChangeTrigger _dataChangeTrigger;
        public MonOpcUaClientDataChangeTrigger DataChangeTrigger
        {
            get => _dataChangeTrigger;
            set { _dataChangeTrigger = value; }
        }

        private MonOpcUaClientTimestampSettings _usedTimestamp;
        public MonOpcUaClientTimestampSettings UsedTimestamp
        {
            get => _usedTimestamp;
            set { _usedTimestamp = value; }
        }

        /// <summary>
        /// The unsigned type keeps this value from going negative.
        /// </summary>
        private uint _reapplyingChanges;
        public uint ReapplyingChanges
        {
            get => _reapplyingChanges;
            set { _reapplyingChanges = value; }
        }

        private MonOpcUaClientUpdateMode _updateMode;
        public MonOpcUaClientUpdateMode UpdateMode
        {
            get => _updateMode;
            set { _updateMode = value; }
        }

        /// <summary>
        /// Создаёт новый экземпляр MonOpcUaClientPrototype на основе существующего объекта MonOpcUaClientDevice
        /// </summary>
        /// <param name="original">Объект, на основе которого необходимо создать шаблон</param>
        /// <param name="settings">Настройки шаблона объекта</param>
        protected MonOpcUaClientPrototype(TDevice original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            // The constructor body runs after the base constructor has finished, so the base part
            // of the prototype is already set up when these values are read. Each property is
            // copied once, at construction, so later changes to the original device do not reach
            // this prototype.
            PublishingInterval = original.PublishingInterval;
            MaxNotificationsPerPublish = original.MaxNotificationsPerPublish;
            KeepAliveCount = original.KeepAliveCount;
            SubscriptionPriority = original.SubscriptionPriority;
            LifetimeCount = original.LifetimeCount;
            SampleInterval = original.SampleInterval;
            QueueSize = original.QueueSize;
            DiscardOldest = original.DiscardOldest;
            // Enum values are copied as they are, so a device holding an undefined enum value
            // passes that same value on to every device built from this prototype.
            DeadbandType = original.DeadbandType;
            DeadbandValue = original.DeadbandValue;
            DataChangeTrigger = original.DataChangeTrigger;
            UsedTimestamp = original.UsedTimestamp;
            ReapplyingChanges = original.ReapplyingChanges;
            UpdateMode = original.UpdateMode;
        }

        /// <summary>
        /// Создаёт новый экземпляр MonOpcUaClientPrototype с указанным идентификатором и подчинёнными объектами
        /// </summary>
        /// <param name="originalId">Идентификатор шаблона</param>
        /// <param name="childPrototypes">Подчинённые шаблоны</param>
        /// <param name="settings">Настройки шаблона объекта</param>
        protected MonOpcUaClientPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        /// <summary>
        /// Copies the stored settings onto a device object supplied by the base prototype
        /// machinery, and can run many times to produce several devices with the same
        /// configuration.
        /// </summary>
        protected override void Fill(TDevice newObject)
        {
            // The base fill runs first, so the OPC UA settings below are written after the base
            // class has filled in its own part of the device.
            base.Fill(newObject);

            // The settings are written in a different order than in the constructor. Order only
            // matters if the device's setters depend on one another; each value still comes from
            // its own stored field.
            newObject.PublishingInterval = PublishingInterval;
            newObject.MaxNotificationsPerPublish = MaxNotificationsPerPublish;
            newObject.SubscriptionPriority = SubscriptionPriority;
            newObject.LifetimeCount = LifetimeCount;
            newObject.KeepAliveCount = KeepAliveCount;
            newObject.SampleInterval = SampleInterval;
            newObject.QueueSize = QueueSize;
            newObject.DiscardOldest = DiscardOldest;
            newObject.DeadbandType = DeadbandType;
            newObject.DeadbandValue = DeadbandValue;
            newObject.DataChangeTrigger = DataChangeTrigger;
            newObject.UsedTimestamp = UsedTimestamp;
            newObject.ReapplyingChanges = ReapplyingChanges;
            newObject.UpdateMode = UpdateMode;
        }
    }
}
