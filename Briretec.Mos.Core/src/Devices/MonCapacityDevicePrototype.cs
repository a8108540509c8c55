using System.Diagnostics.CodeAnalysis;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Logical;
using Briretec.Mos.Core.ObjectModel;

// ReSharper disable once CheckNamespace
namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    ///   Общий прототип устройства, обеспечивающего доступ к очередям запросов и записи.
    /// </summary>
    /// <typeparam name="TOwner">Тип владельца прототипа оъекта.</typeparam>
    /// <typeparam name="TObject">Тип прототипируемого объекта.</typeparam>
    [SuppressMessage("ReSharper", "ValueParameterNotUsed")]
    public abstract class MonCapacityDevicePrototype<TOwner, TObject>
        : MonDevicePrototype<TOwner, TObject>, IMonCapacityDevicePrototype
        where TOwner : IMonTrackingObject, IMonContextDependent
        where TObject : IMonDeviceBase, IMonCommonCapacityDevice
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
        protected MonCapacityDevicePrototype(TObject original, 
            MonPrototypeSettings settings)
            : base(original, settings)
        {
            // Only the first constructor copies the read and write limits from the live device;
            // the editing constructor leaves both at zero until something sets them, so a
            // prototype built that way would write zeros back unless they are filled in.
            this.ItemsPerRequest = original.ItemsPerRequest;
            this.ItemsPerWrite = original.ItemsPerWrite;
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
        protected MonCapacityDevicePrototype(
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
            // The base call runs first so the common device settings are written before the
            // capacity limits; keep new fields of this level after it.
            base.Fill(newObject);
            // These two values must stay paired with the copy in the first constructor, otherwise
            // an edit round trip silently drops or resets a limit.
            newObject.ItemsPerRequest = ItemsPerRequest;
            newObject.ItemsPerWrite = ItemsPerWrite;
        }
        #endregion

        #region Public members

        /// <summary>
        ///   Возвращает или задает значение, указывающее сколько элементов 
        ///   допускается команды чтения для одного запроса. 
        /// </summary>
        /// <value>
        ///   Элементов для чтения.
        /// </value>
        [MonLNotify(AutoNotifyOnValueChange = true)]
        public int ItemsPerRequest { get; set; }

        /// <summary>
        ///   Возвращает или задает значение, указывающее сколько элементов 
        ///   допускается команды записи для одного запроса. 
        /// </summary>
        /// <value>
        ///   Элементов для записи.
        /// </value>
        [MonLNotify(AutoNotifyOnValueChange = true)]
        public int ItemsPerWrite { get; set; }
        #endregion
    }
}
