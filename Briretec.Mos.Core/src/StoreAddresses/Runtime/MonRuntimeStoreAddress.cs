using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.StoreAddresses.Runtime
{
	/// <summary>
	/// <para><i>en:</i> Represents the runtime base address.</para>
	/// <para><i>de:</i> Stellt die Laufzeit basis Speicheradresse dar.</para>
	/// </summary>
	public sealed class MonRuntimeStoreAddress : MonRuntimeObject<IMonStoreAddress, IMonStoreAddressPrototype, MonRuntimeInfo>
	{
		/// <summary>
		/// <para><i>en:</i> Initializes a new instance of the <see cref="MonRuntimeStoreAddress" />.</para>
		/// <para><i>de:</i> Initialisiert eine neue instance <see cref="MonRuntimeStoreAddress" /></para>
		/// </summary>
		/// <param name="creator">
		/// <para><i>en:</i> The creator that created this instance.</para>
		/// <para><i>de:</i> Der Ersteller, der diese Instanz erstellt hat.</para>
		/// </param>
		internal MonRuntimeStoreAddress(IMonStoreAddress creator) : base(creator)
		{
		}

		#region Implementation of MonRuntimeObject<MonStoreAddress,MonStoreAddressPrototype>

		/// <summary>
		/// <para><i>en:</i> Runs this instance, calling this method two times in a row has no effect.</para>
		/// <para><i>de:</i> Führt die Methode aus, zweimal hintereinander aufzurufen bleibt ohne Wirkung.</para>
		/// </summary>
		/// <param name="isStarting">
		/// <para><i>en:</i> If set to true this instance is running for the first time (it is at least transitioning from the <see cref="MonRuntimeState.Dead"/> state), otherwise is false.</para>
		/// <para><i>de:</i> Wenn auf true gesetzt, wird diese Instanz zum ersten Mal ausgeführt (es ist zumindest der Übergang aus dem <see cref="MonRuntimeState.Dead"/> Zustandes) läuft, ansonsten ist false.</para>
		/// </param>
		protected override void RunCore(bool isStarting)
		{
		}

		/// <summary>
		/// <para><i>en:</i> Makes this instance dead (release of desk).</para>
		/// <para><i>de:</i> Erstellt diese Instanz tot (Freisetzung der Oberfläche).</para>
		/// </summary>
		/// <param name="isStopping">
		/// <para><i>en:</i> If set to true this instance is set to dead for the first time (it is at least transitioning from the <see cref="MonRuntimeState.Running"/> state), otherwise is false.</para>
		/// <para><i>de:</i> Wenn auf true gesetzt, wird diese Instanz zum ersten Mal ausgeführt tot gesetzt (es ist zumindest der Übergang aus dem <see cref="MonRuntimeState.Running"/>Zustandes), ansonsten ist false.</para>
		/// </param>
		protected override void DeadCore(bool isStopping)
		{
		}

		#endregion
	}
}
