using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Logical;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

// ReSharper disable once CheckNamespace
namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    ///   Общий прототип устройства.
    /// </summary>
    /// <typeparam name="TOwner">Тип владельца прототипа оъекта.</typeparam>
    /// <typeparam name="TObject">Тип прототипируемого объекта.</typeparam>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "ValueParameterNotUsed"), IncludeInTrace]
    public abstract class MonDevicePrototype<TOwner, TObject> :
        MonObjectPrototype<TOwner, TObject, MonTextId>, IMonDevicePrototype
        where TOwner : IMonTrackingObject, IMonContextDependent
        where TObject : IMonDeviceBase
    {
        #region Construction

        /// <summary>
        ///   Этот конструктор вызывается при создании нового объекта.
        /// </summary>
        /// <param name="original">
        ///   Оригинальный объект, для которого создается прототип.
        /// </param>
        /// <param name="settings">
        ///   Настройки прототипа.
        /// </param>
        protected MonDevicePrototype([NotNull] TObject original,
            MonPrototypeSettings settings)
            : base(original, settings)
        {
            // Every setting copied here must also be written back in Fill, and the reverse; a
            // field present in only one place is either lost on save or overwritten with its
            // default.
            this.WritesPerOneLoop = original.WritesPerOneLoop;
            this.ReadsPerOneLoop = original.ReadsPerOneLoop;
            this.InterRequestDelay = original.InterRequestDelay;
            // The timing values are copied as plain integers with no range check, so zero or
            // negative values from the device pass through unchanged.
            this.RequestTimeout = original.RequestTimeout;
            this.ActionAfterCommLost = original.ActionAfterCommLost;
            this.WriteMode = original.WriteMode;
            // Enabled is copied like any other field, so saving the prototype can switch a device
            // on or off without any separate step.
            this.Enabled = original.Enabled;
            this.PollingMode = original.PollingMode;
        }

        /// <summary>
        ///   Этот конструктор вызывается при в момент редактирования объекта.
        /// </summary>
        /// <param name="originalId">
        ///   Идентификатор оригинального объекта.
        /// </param>
        /// <param name="childPrototypes">
        ///   Массив прототипов-потомков.
        /// </param>
        /// <param name="settings">
        ///   Настройки фильтров в прототипе.
        /// </param>
        protected MonDevicePrototype(
            MonTextId originalId, IMonObjectPrototype[] childPrototypes, 
            MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }
        #endregion

        #region Overrides

        /// <summary>
        ///   Инициализирует новый экземпляр объекта, соответствующего прототипу.
        /// </summary>
        /// <param name="newObject">
        ///   Исходный объект, для которого создается данный прототип.
        /// </param>
        protected override void Fill(TObject newObject)
        {
            // Base settings are applied before the device-level fields, so subclasses that call
            // this method can rely on the device fields being set once it returns.
            base.Fill(newObject);
            // Assignment order matches the constructor copy; the target object receives the values
            // as they are, with no validation at this point.
            newObject.WritesPerOneLoop = WritesPerOneLoop;
            newObject.ReadsPerOneLoop = ReadsPerOneLoop;
            newObject.InterRequestDelay = InterRequestDelay;
            newObject.RequestTimeout = RequestTimeout;
            newObject.ActionAfterCommLost = ActionAfterCommLost;
            newObject.WriteMode = WriteMode;
            // Enabled is assigned after the timing and write settings, so the device gets its on
            // or off state only after the rest of its configuration.
            newObject.Enabled = Enabled;
            newObject.PollingMode = PollingMode;
        }
        #endregion

        #region Public members

        /// <summary>
        ///   Возвращает или задает значение, указывающее сколько команд записи допускается 
        ///   выполнить устройству за один оборот циклического опроса.
        /// </summary>
        /// <value>
        ///   Команд записи на один оборот 
        ///   циклического опроса.
        /// </value>
        [MonLNotify(AutoNotifyOnValueChange = true)]
        public int WritesPerOneLoop { get; set; }
        
        /// <summary>
        ///   Возвращает или задает значение, указывающее сколько команд чтения допускается 
        ///   выполнить устройству за один оборот циклического опроса.
        /// </summary>
        /// <value>
        ///   Команд чтения на один оборот 
        ///   циклического опроса.
        /// </value>
        [MonLNotify(AutoNotifyOnValueChange = true)]
        public int ReadsPerOneLoop { get; set; }

        /// <summary>
        ///   Возвращает или задает значение, указывающее как часто инициируются 
        ///   последовательные запросы к устройству.
        /// </summary>
        /// <value>
        ///   Интервал ожидания между запросами.
        /// </value>
        [MonLNotify(AutoNotifyOnValueChange = true)]
        public int InterRequestDelay { get; set; }

        /// <summary>
        ///   Возвращает или задает значение, определяющее время, в течение которого драйвер 
        ///   должен ожидать ответ до повторения запроса.
        /// </summary>
        /// <value>
        ///   Время ожидания ответа.
        /// </value>
        [MonLNotify(AutoNotifyOnValueChange = true)]
        public int RequestTimeout { get; set; }

        /// <summary>
        ///   Возвращает или задает значение, определяющее действие, 
        ///   выполняемое контроллером при потере связи с данным контроллером.
        /// </summary>
        /// <value>
        ///   Действие после потери связи.
        /// </value>
        [MonLNotify(AutoNotifyOnValueChange = true)]
        public MonActionAfterCommLost ActionAfterCommLost { get; set; }

        /// <summary>
        ///   Возвращает или задает значение, определяющее режим записи параметров устройства.
        /// </summary>
        /// <value>
        ///   Режим записи.
        /// </value>
        [MonLNotify(AutoNotifyOnValueChange = true)]
        public MonWriteMode WriteMode { get; set; }

        /// <summary>
        ///   Возвращает или задает значение, определяющее режим работы устройства.
        /// </summary>
        /// <value>
        ///   <c>true</c> - устройства работает; <c>false</c> - не работает.
        /// </value>
        [MonLNotify(AutoNotifyOnValueChange = true)]
        public bool Enabled { get; set; }

        /// <summary>
        ///   Возвращает или задает значение, определяющее режим опроса данных устройства.
        /// </summary>
        /// <value>
        ///   Режим опроса данных устройства.
        /// </value>
        [MonLNotify(AutoNotifyOnValueChange = true)]
        public MonPollingMode PollingMode { get; set; }
        #endregion
    }
}
