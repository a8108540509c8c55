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
        /// The backing fields carry no validation or change notification; every setting is a plain
        /// stored value until Fill pushes it to a device.
        /// </summary>
        private int pub;
        public int PublishingInterval
        {
            get => pub;
            set { pub = value; }
        }

        private int maxn;
        public int MaxNotificationsPerPublish
        {
            get => maxn;
            set { maxn = value; }
        }
        
        private int kac;
        public int KeepAliveCount
        {
            get => kac;
            set { kac = value; }
        }

        /// <summary>
        /// Held as a byte, so the priority is limited to 0 through 255.
        /// </summary>
        private byte subp;
        public byte SubscriptionPriority
        {
            get => subp;
            set { subp = value; }
        }

        private int subc;
        public int LifetimeCount
        {
            get => subc;
            set { subc = value; }
        }

        private int sint;
        public int SampleInterval
        {
            get => sint;
            set { sint = value; }
        }

        private int queue;
        public int QueueSize
        {
            get => queue;
            set { queue = value; }
        }

        private bool discq;
        public bool DiscardOldest
        {
            get => discq;
            set { discq = value; }
        }

        private MonOpcUaClientDeadbandType type;
        public MonOpcUaClientDeadbandType DeadbandType
        {
            get => type;
            set { type = value; }
        }

        /// <summary>
        /// Used together with DeadbandType; the value is stored as given regardless of which
        /// deadband type is selected.
        /// </summary>
        private double dval;
        public double DeadbandValue
        {
            get => dval;
            set { dval = value; }
        }

        private MonOpcUaClientDataChangeTrigger data;
        public MonOpcUaClientDataChangeTrigger DataChangeTrigger
        {
            get => data;
            set { data = value; }
        }

        private MonOpcUaClientTimestampSettings time;
        public MonOpcUaClientTimestampSettings UsedTimestamp
        {
            get => time;
            set { time = value; }
        }

        /// <summary>
        /// Unsigned, so a negative count cannot be stored here.
        /// </summary>
        private uint reap;
        public uint ReapplyingChanges
        {
            get => reap;
            set { reap = value; }
        }

        private MonOpcUaClientUpdateMode mode;
        public MonOpcUaClientUpdateMode UpdateMode
        {
            get => mode;
            set { mode = value; }
        }

        /// <summary>
        /// Создаёт новый экземпляр MonOpcUaClientPrototype на основе существующего объекта MonOpcUaClientDevice
        /// </summary>
        /// <param name="original">Объект, на основе которого необходимо создать шаблон</param>
        /// <param name="settings">Настройки шаблона объекта</param>
        protected MonOpcUaClientPrototype(TDevice original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            // Snapshot of the source device's subscription and monitoring settings. Values are
            // taken as they are, with no range checks here, so a zero or negative interval on the
            // original is carried into the template unchanged.
            PublishingInterval = original.PublishingInterval;
            MaxNotificationsPerPublish = original.MaxNotificationsPerPublish;
            KeepAliveCount = original.KeepAliveCount;
            SubscriptionPriority = original.SubscriptionPriority;
            LifetimeCount = original.LifetimeCount;
            SampleInterval = original.SampleInterval;
            QueueSize = original.QueueSize;
            DiscardOldest = original.DiscardOldest;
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
        /// Copies the template's stored settings onto a newly created device after the base
        /// prototype has filled its own part. It writes the same fourteen values the copying
        /// constructor reads, but in a slightly different order: SubscriptionPriority and
        /// LifetimeCount are set before KeepAliveCount. Keep the two lists in step when a setting
        /// is added, or new devices will silently keep the device default for it.
        /// </summary>
        protected override void Fill(TDevice newObject)
        {
            // Base filling runs first, so any value it sets on these same properties is
            // overwritten by the template's own settings below.
            base.Fill(newObject);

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
