using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Services
{
	/// <summary>
	/// Класс обработчика-менеджера управления каналом связи (драйвером).
	/// </summary>
	/// <typeparam name="TDriver">Тип драйвера.</typeparam>
	/// <typeparam name="TDevice">Тип устройства.</typeparam>
	public abstract class MonModbusChannelService<TDriver, TDevice> : MonChannelService<TDriver, TDevice>, IMonSpecialActionProducer
	  where TDriver : IMonModbusDriverBundle
	  where TDevice : IMonPrimaryModbusDevicePrototype
	{
		/// <summary>
		/// Конструктор. Создание экземпляра класса.
		/// </summary>
		/// <param name="owner">Владелец - внешнее бизнес устройство.</param>
		protected MonModbusChannelService([NotNull] IMonRuntimeDevice<TDevice> owner) : base(owner)
		{
		}

		/// <summary>
		/// Осуществить необходимые действия, перед тем как исполнять команду проверки наличия связи с устройством.
		/// </summary>
		/// <param name="driverPrototype">Описание драйвера.</param>
		protected override void ThrowOrValidateChannelSettingsCore(TDevice driverPrototype)
		{
			// Base checks run first, so their exceptions come before the operation mode check.
			base.ThrowOrValidateChannelSettingsCore(driverPrototype);

			// A prototype whose operation mode differs from the running cycle's is rejected with
			// an intentional communication exception.
			if (driverPrototype.OperationMode != CyclePrototype.OperationMode)
			{
				throw new MonCommunicationException(false) { IsIntent = true };
			}
		}

		/// <summary>
		/// Отключить, если была связь с устройством и заново установить её.
		/// </summary>
		/// <param name="cancellationToken">Информация о необходимости отменить операцию.</param>
		/// <seealso cref="Reconnect" />
		protected sealed override void ReconnectImpl(CancellationToken cancellationToken)
		{
			// Sealed, so no derived Modbus channel can reconnect through this path. Every call
			// throws.
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Следует ли после успешного установления связи статусу значения присваивать <see cref="MonRuntimeValueStatus.Uncertain" />.
		/// </summary>
		protected override bool ShouldBeUncertainAfterConnection => false;

		/// <summary>
		/// Специальная операция.
		/// </summary>
		/// <param name="params">Список параметров.</param>
		public virtual async Task SpecialActionAsync(MonSpecialActionParameters @params)
		{
			var outputProcessData = Owner.Gcs.GetChannelService<TDriver>();

			// Only a server-side driver accepts incoming connections. With a client driver this
			// action does nothing.
			if (outputProcessData.CurrentDriver().IsServer)
			{
				await outputProcessData.CurrentDriver().Server.HandleConnectionAsync(@params.CancellationToken).ConfigureAwait(false);
			}
		}
	}
}
