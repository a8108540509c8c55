using System;
using System.ComponentModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.ServerManagement.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ServerManagement
{
	/// <summary>
	/// <para><i>en:</i> This class represents a manager for servers.</para>
	/// <para><i>de:</i> Diese Klasse stellt einen manager für server dar.</para>
	/// </summary>
	/// <seealso cref="MonManagerBase{TRuntime,TPrototype}" />
	public sealed class MonServerManager : MonManagerBase<MonRuntimeServerManager, MonManagerPrototype<MonServerManager>>
	{
		#region Constants

		/// <summary>
		/// This is the fixed text identifier of the single server manager instance.
		/// </summary>
		public static readonly MonTextId MonServerManagerId = new MonTextId("ServerManager");

		/// <summary>
		/// The context holds one such manager, always under MonServerManagerId.
		/// </summary>
		internal MonServerManager([NotNull] IMonContext context, MonInstanceOptions options)
		    : base(context, MonServerManagerId, options)
		{
		}

		/// <summary>
		/// <para><i>en:</i> The default web API access mode.</para>
		/// <para><i>de:</i> Die standard Web-API zugriff modus.</para>
		/// </summary>
		public const MonWebApiAccessMode DEFAULT_WEB_API_ACCESS_MODE = MonWebApiAccessMode.None;

		#endregion

		#region Privates

		/// <summary>
		/// <para><i>en:</i> The WEB API access mode.</para>
		/// <para><i>de:</i> Die WEB API-Zugriffsmodus.</para>
		/// </summary>
		[MonAspectSettings(RelatedProperties = new[] { nameof(WebApiAccess) })]
		private MonWebApiAccessMode _webApiAccess;
		#endregion

		#region Overrides of MonManagerBase<MonRuntimeServerManager>

		/// <summary>
		/// <para><i>en:</i> This event handler is always called when a children item has changed, you should overwrite this method to handle a special case.</para>
		/// <para><i>de:</i> Dieser ereignishandler wird aufgerufen, wenn die Kinder Gegenstand geändert hat, sollten Sie diese Methode überschreiben um einen besonderen Fall behandeln.</para>
		/// </summary>
		/// <param name="sender">
		/// <para><i>en:</i> The collection containing the children.</para>
		/// <para><i>de:</i> Die Sammlung der Kinder.</para>
		/// </param>
		/// <param name="args">
		/// <para><i>en:</i> The instance containing the event data.</para>
		/// <para><i>de:</i> Die Instanz mit den event-Daten.</para>
		/// </param>
		/// <exception cref="System.NotSupportedException"> This manager does not have children.</exception>
		protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
		{
			// The server manager has no child collection, so any notification about changed
			// children is treated as unsupported instead of being ignored.
			throw new NotSupportedException();
		}

		/// <summary>
		/// <para><i>en:</i> Gets the know prototype.</para>
		/// <para><i>de:</i> Ruft das Wissen prototyp ab.</para>
		/// </summary>
		/// <param name="settings">
		/// <para><i>en:</i> The prototype settings.</para>
		/// <para><i>de:</i> Der prototyp Einstellungen.</para>
		/// </param>
		/// <returns>
		/// <para><i>en:</i> The copied instance.</para>
		/// <para><i>de:</i> Die kopierte instance.</para>
		/// </returns>
		public override MonManagerPrototype<MonServerManager> GetKnownPrototype(MonPrototypeSettings settings)
		{
			// Only the mode taken from the settings goes into the prototype; no other setting is
			// used.
			return new MonManagerPrototype<MonServerManager>(this, settings.Mode);
		}

		#endregion

		#region Implementation of MonObjectBase<MonManagerPrototype<MonServerManager>,MonSingleId>

		/// <summary>
		/// <para><i>en:</i> This property provides a way to set the WebApiAccess value.</para>
		/// <para><i>de:</i> Diese Eigenschaft bietet ein Möglichkeit um den WebApiAccess wert festzulegen.</para>
		/// </summary>
		/// <value>
		/// <para><i>en:</i> The type of the WEB API access.</para>
		/// <para><i>de:</i> Der typ der WEB API zugriff.</para>
		/// </value>
		[MonPermission(MonGeneralPermissions.UpdateSettings)]
		[MonCallerAccess(IsAllowed = true)]
		[DisplayName("WEB API Access")]
		[Category("General")]
		public MonWebApiAccessMode WebApiAccess
		{
			// A plain field access: assigning a value raises no notification here. Change tracking
			// for this value is left to the aspect settings on the backing field, which list
			// WebApiAccess as its related property.
			get => _webApiAccess;
			set => _webApiAccess = value;
		}

        #endregion

        #region Overrides of MonObjectBase<MonManagerPrototype<MonServerManager>,MonSingleId>

        /// <summary>
        /// <para><i>en:</i> Fill this instance with content communicated by the user.</para>
        /// <para><i>de:</i> Füllen Sie diese Instanz mit Inhalt gemeldet von den Anwender.</para>
        /// </summary>
        /// <param name="objectTree">
        /// <para><i>en:</i> The active object tree, where this instance exist.</para>
        /// <para><i>de:</i> Die aktive objektbaum Wo besteht diese Instanz.</para>
        /// </param>
        protected override void FillCore(IMonObjectTreeInfo objectTree)
        {
	        // Both values are copied from the server entry of the active object tree, so that
	        // entry must be present when this runs.
	        this.SlotNumber = objectTree.Server.SlotNumber;
	        this.WebApiAccess = objectTree.Server.WebApiAccess;
        }
        #endregion

        #region Overrides of MonRuntimeAwareObject<MonServerManager,MonManagerPrototype<MonServerManager>,MonRuntimeNull>

        /// <summary>
        /// <para><i>en:</i> Gets the run time instance implementation.</para>
        /// <para><i>de:</i> Ruft die Laufzeit instanz Implementierung ab.</para>
        /// </summary>
        /// <returns>
        /// <para><i>en:</i> A runtime instance of type <see cref="MonRuntimeServerManager" /></para>
        /// <para><i>de:</i> Eine Laufzeit Instanz vom Typ <see cref="MonRuntimeServerManager" /></para>
        /// </returns>
        [DeferToServerManagerRuntimeLocking]
        protected override MonRuntimeServerManager GetRuntimeInstanceImpl() => new MonRuntimeServerManager(this);
		#endregion
	}
}
