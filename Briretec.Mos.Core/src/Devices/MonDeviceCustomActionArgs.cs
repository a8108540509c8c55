using System.Threading;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;

// ReSharper disable once CheckNamespace
namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    ///   Инкапсулирует аргументы для пользовательских методов 
    ///   (<see cref="IMonDevice.MonCustomGroupQuery"/> и, или 
    ///   <see cref="IMonDevice.MonCustomGroupWrite"/>).
    /// </summary>
    /// <typeparam name="TDevicePrototype">Тип прототипа.</typeparam>
    /// <typeparam name="TChannel">Тип канала.</typeparam>
    public class MonDeviceCustomActionArgs<TDevicePrototype, TChannel>
        where TDevicePrototype : IMonDevicePrototype
        where TChannel : IMonDriverBundle<MonScanBufferItem>
    {
        /// <summary>
        ///   Конструктор.
        /// </summary>
        /// <param name="cancel">
        ///   Признак отмены.
        /// </param>
        /// <param name="prototype">
        ///   Прототип устройства.
        /// </param>
        /// <param name="channel">
        ///   Канал устройства.
        /// </param>
        public MonDeviceCustomActionArgs(CancellationToken cancel, 
            TDevicePrototype prototype, TChannel channel)
        {
            // The token and the other two values are stored once and cannot be replaced; only
            // AwaitingElement can change after construction.
            this.Cancel = cancel;
            // Null prototype or channel values are not rejected here, so custom actions that read
            // them must handle a missing value themselves.
            this.Prototype = prototype;
            this.Channel = channel;
        }

        /// <summary>
        ///   Возвращает признак отмены.
        /// </summary>
        public CancellationToken Cancel { get; }

        /// <summary>
        ///   Возвращает прототип устройства.
        /// </summary>
        public TDevicePrototype Prototype { get; }

        /// <summary>
        ///   Возвращает канал устройства.
        /// </summary>
        public TChannel Channel { get; }

        /// <summary>
        ///   Получает или задает элемент асинхронной очереди.        
        /// </summary>
        /// <remarks>
        ///   <para>
        ///     Если пользовательская логика должна обрабатывать полученные ответы 
        ///     асинхронно (при этом должны использоваться асинхронные методы драйвера), 
        ///     то указанный элемент очереди должен быть добавлен в свойство 
        ///     <see cref="MonScanHelpers.AwaitingQueue" />.
        ///   </para>
        ///   <para>
        ///     По умолчанию, значение данного свойства <c>null</c>.
        ///   </para>
        /// </remarks>
        [CanBeNull]
        public MonAwaitExecutionItem AwaitingElement { get; set; }
    }
}
