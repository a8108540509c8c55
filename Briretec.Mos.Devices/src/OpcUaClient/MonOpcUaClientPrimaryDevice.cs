/*
 * Holds the settings of an OPC UA client device: timeouts, authentication, endpoint, security mode
 * and policy, its own certificate, and a collection of server certificates keyed by thumbprint.
 * Both constructors shown create that certificate collection, and every certificate operation here
 * goes through it. Public certificate methods turn their arguments into ids, stamps or index spans
 * and pass them to private caller-access methods that change the collection. Change events from
 * the collection come back through ChildItemsChangedCoreHandler and are raised again as
 * CertificatesChanged. FillChildItems also adds the certificates to the device's child items. The
 * runtime counterpart and the prototype are built from this object on request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Metadata;
using Briretec.Mos.Devices.OpcUaClient.Runtime;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.OpcUaClient
{
	/// <summary>
	/// Device configuration object that also acts as a hierarchical node whose children are
	/// MonX509Certificate items keyed by MonThumbprintId, backed by _trustedCertificateCollection.
	/// </summary>
	[DisplayName("OPC UA Client")]
	[MonObjectMetadata(typeof (MonDeviceMetadata), "OpcUaPrimaryProperties", "FullOpcUaPropertiesOrder")]
	public sealed class MonOpcUaClientPrimaryDevice : MonOpcUaClient<IMonDeviceGroup, MonOpcUaClientPrimaryDevicePrototype, IMonRuntimeOpcUaClientPrimaryDevice>, IMonOpcUaClientPrimaryDevice, IMonX509CertificateOwnerInternal,
		IMonHierarchicalNodeInternal<MonThumbprintId, MonX509Certificate>
	{
		public override MonOpcUaClientPrimaryDevicePrototype GetKnownPrototype(MonPrototypeSettings settings)
		{
			// Each call builds a new prototype bound to this device and the given settings.
			return new MonOpcUaClientPrimaryDevicePrototype(this, settings);
		}

		protected override IMonRuntimeOpcUaClientPrimaryDevice GetRuntimeInstanceImpl()
		{
			// The runtime instance is chosen by the factory from the runtime interface type and
			// this device type, and this device is passed as its source.
			return MonRuntimeFactory.CreateInstance<IMonRuntimeOpcUaClientPrimaryDevice, MonOpcUaClientPrimaryDevice>(this);
		}


		#region INotifyCertificatesChanged Members

		/// <summary>
		/// Private backing event; subscribers reach it only through the explicit ChildItemsChanged
		/// accessor below.
		/// </summary>
		private event EventHandler<IMonCollectionChangedArgs<MonX509Certificate>> CertificatesChanged;

		private void RaiseCertificatesChanged(IMonCollectionChangedArgs<MonX509Certificate> e)
		{
			// The null-conditional invoke makes raising the event with no subscribers do nothing.
			CertificatesChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Explicit interface event that forwards add and remove to CertificatesChanged, so node
		/// subscribers get certificate changes typed as MonX509Certificate.
		/// </summary>
		event EventHandler<IMonCollectionChangedArgs<MonX509Certificate>> IMonHierarchicalNode<MonX509Certificate>.ChildItemsChanged
		{
			add { CertificatesChanged += value; }
			remove { CertificatesChanged -= value; }
		}

		IMonObjectCollection<MonThumbprintId, MonX509Certificate> IMonHierarchicalNodeInternal<MonThumbprintId, MonX509Certificate>.Collection
		{
			// Returns the same collection instance that the add, delete and clear methods in this
			// class change.
			get { return _trustedCertificateCollection; }
		}

		#endregion

		#region Handling events

		protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> e)
		{
			// The base handler runs first for every child change. Only events whose sender is this
			// device's certificate collection are then raised again.
			base.ChildItemsChangedCoreHandler(sender, e);

			if (ReferenceEquals(_trustedCertificateCollection, sender))
			{
				// The cast assumes the certificate collection raises args whose element type is
				// MonX509Certificate.
				RaiseCertificatesChanged((IMonCollectionChangedArgs<MonX509Certificate>) e);
			}
		}

		protected override void FillChildItems(List<IMonTrackingObject> items)
		{
			base.FillChildItems(items);

			// The null guard keeps this from failing if it is called before the collection is
			// assigned.
			if (_trustedCertificateCollection != null)
			{
				// Certificates are appended after the items that the base class added.
				items.AddRange(_trustedCertificateCollection);
			}
		}

		#endregion

		#region Trust Certificates

		MonX509Certificate IMonX509CertificateOwnerInternal.AddCertificateInternal(byte[] rawBytes, bool trustState, MonInstanceOptions options)
		{
			// The X509Certificate2 constructor parses the raw bytes. Data it cannot read throws
			// here, before anything is added to the collection.
			var cert = new MonX509Certificate(Context, new X509Certificate2(rawBytes), trustState, options);
			_trustedCertificateCollection.AddItem(cert);
			return cert;
		}

		/// <summary>
		/// Private entry point that pairs the arrays by position: rawCertificates[i] is added with
		/// trustStates[i]. For example, two raw certificates with { true, false } give a result
		/// array of two, the first added with trust state true and the second with false, in input
		/// order.
		/// </summary>
		[MonCallerAccess]
		[DisplayName("Add trust certificate(s)")]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		private MonX509Certificate[] AddCertificates([NotNull] byte[][] rawCertificates, [NotNull] bool[] trustStates)
		{
			if (rawCertificates == null) throw new ArgumentNullException(nameof(rawCertificates));
			if (trustStates == null) throw new ArgumentNullException(nameof(trustStates));
			// The length check runs before the loop, so mismatched arrays add nothing.
			if (rawCertificates.Length != trustStates.Length) throw new ArgumentException(Resources.Error_Common_InvalidArrayLength);

			// The result has the input length, so empty input returns an empty array and the
			// collection is not touched.
			var result = new MonX509Certificate[rawCertificates.Length];

			var index = 0;

			foreach (var raw in rawCertificates)
			{
				// The call goes through the interface cast because AddCertificateInternal is an
				// explicit implementation. Each certificate is created with
				// MonInstanceOptions.AsNew().
				var cert = ((IMonX509CertificateOwnerInternal) this).AddCertificateInternal(raw, trustStates[index], MonInstanceOptions.AsNew());
				result[index] = cert;

				index++;
			}

			return result;
		}

		public MonX509Certificate AddCertificate([NotNull] X509Certificate2 cert, bool trusted)
		{
			if (cert == null) throw new ArgumentNullException(nameof(cert));

			// The certificate's RawData is wrapped in one-element arrays, so First() returns the
			// single certificate that was added.
			return AddCertificates(new [] { cert.RawData }, new [] { trusted }).First();
		}

		public MonX509Certificate[] AddCertificates([NotNull] X509Certificate2[] certs, [NotNull] bool[] trustStates)
		{
			if (certs == null) throw new ArgumentNullException(nameof(certs));
			if (trustStates == null) throw new ArgumentNullException(nameof(trustStates));

			// Each certificate is reduced to its RawData, so every element of certs must be
			// non-null. The length check against trustStates happens in the private overload.
			return AddCertificates(certs.Select(x => x.RawData).ToArray(), trustStates).ToArray();
		}

		public void DeleteCertificate(MonX509Certificate cert)
		{
			// The id is built from the certificate's thumbprint. The stamp is the one this
			// MonX509Certificate object carries, and both go in as one-element lists. A null cert
			// throws NullReferenceException here.
			var id = new MonThumbprintId(cert.Thumbprint);

			DeleteCertificates(new[] { id }, new[] { cert.Stamp });
		}

		[MonCallerAccess]
		[DisplayName("Delete certificate(s)")]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		private void DeleteCertificates(IList<MonThumbprintId> ids, IList<MonObjectStamp> stamps)
		{
			// Ids and stamps are passed as parallel lists to RemoveItems. Nothing happens when the
			// collection is null.
			_trustedCertificateCollection?.RemoveItems(ids, stamps);
		}

		public void DeleteCertificates(IList<MonX509Certificate> certs)
		{
			// Both arrays are projected from certs in the same order, so ids[i] and stamps[i]
			// describe the same certificate.
			var ids = certs.Select(x => x.ID).ToArray();
			var stamps = certs.Select(x => x.Stamp).ToArray();

			DeleteCertificates(ids, stamps);
		}

		[MonCallerAccess]
		[DisplayName("Delete certificate(s)")]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		private void DeleteCertificatesPrivate(int index, int count, MonObjectStamp uid)
		{
			// Removes count items starting at index, passing the stamp along with the span.
			// Nothing happens when the collection is null.
			_trustedCertificateCollection?.RemoveSpan(index, count, uid);
		}

		public void DeleteCertificates(int index, int count)
		{
			// The comparison is false both when the collection is null and when it is empty, so
			// the call does nothing then.
			if (_trustedCertificateCollection?.Count > 0)
			{
				// The stamp comes from the collection's GetItemByIndex(index, count) and is sent
				// with the span. For example, index 2 and count 3 send (2, 3, stamp from
				// GetItemByIndex(2, 3)) to DeleteCertificatesPrivate.
				var stamp = _trustedCertificateCollection.GetItemByIndex(index, count).Stamp;

				DeleteCertificatesPrivate(index, count, stamp);
			}
		}

		[MonCallerAccess]
		[DisplayName("Clear certificates")]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		private void ClearCertificatesPrivate(MonConcurrencyCheck check)
		{
			// There is no null guard here. The public ClearCertificates checks the collection
			// before calling this.
			_trustedCertificateCollection.ClearUtils(check);
		}

		public void ClearCertificates()
		{
			// Only clears when there is at least one certificate, so an empty collection never
			// reaches ClearUtils.
			if (_trustedCertificateCollection?.Count > 0)
			{
				// The check passed to ClearUtils is the collection's last concurrency check, read
				// just before the call.
				ClearCertificatesPrivate(_trustedCertificateCollection.GetLastConcurrencyCheck());
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Milliseconds, matching the display name below. 30000 lies between MIN_CONNECTION_TIMEOUT
		/// (1000) and MAX_CONNECTION_TIMEOUT (60000).
		/// </summary>
		public const int DEFAULT_CONNECTION_TIMEOUT = 30_000;

		/// <summary>
		/// Each MonAspectSettings attribute links its field to the property name or names listed.
		/// </summary>
		[MonAspectSettings(RelatedProperties = new []{ nameof(ConnectionTimeout)})] private int _connectionTimeout = DEFAULT_CONNECTION_TIMEOUT;
		
		/// <summary>
		/// Seconds. 1200 lies between MIN_SESSION_TIMEOUT (60) and MAX_SESSION_TIMEOUT (3600).
		/// </summary>
		public const int DEFAULT_SESSION_TIMEOUT = 1200;
		[MonAspectSettings(RelatedProperties = new[] { nameof(SessionTimeout)})] private int _sessionTimeout = DEFAULT_SESSION_TIMEOUT;

		/// <summary>
		/// Seconds. This default equals MAX_CHANNEL_RENEWAL_TIMEOUT.
		/// </summary>
		public const int DEFAULT_CHANNEL_RENEWAL_TIMEOUT = 3600;
		[MonAspectSettings(RelatedProperties = new[] { nameof(ChannelRenewalTimeout)})] private int _channelRenewalTimeout = DEFAULT_CHANNEL_RENEWAL_TIMEOUT;

		/// <summary>
		/// Milliseconds, between MIN_WATCHDOG_INTERVAL (1000) and MAX_WATCHDOG_INTERVAL (60000).
		/// </summary>
		public const int DEFAULT_WATCHDOG_INTERVAL = 5000;
		[MonAspectSettings(RelatedProperties = new[] { nameof(WatchdogInterval)})] private int _watchdogInterval = DEFAULT_WATCHDOG_INTERVAL;

		public const MonOpcUaClientAuthMode DEFAULT_AUTHENTICATION_MODE = MonOpcUaClientAuthMode.Anonymous;
		[MonAspectSettings(RelatedProperties = new[] { nameof(AuthenticationMode)})] private MonOpcUaClientAuthMode _authenticationMode = DEFAULT_AUTHENTICATION_MODE;

		public const string DEFAULT_USERNAME = "admin";
		[MonAspectSettings(RelatedProperties = new[] { nameof(Username)})] private string _username = DEFAULT_USERNAME;

		public const string DEFAULT_PASSWORD = "";
		[MonAspectSettings(RelatedProperties = new[] { nameof(Password)})] private string _password = DEFAULT_PASSWORD;

		/// <summary>
		/// Declared static readonly rather than const because the URL is interpolated from
		/// MonBranding.Current at type initialization. It points to localhost port 43043 with the
		/// branding postfix as the path.
		/// </summary>
		public static readonly string DEFAULT_ENDPOINT_URL = $"opc.tcp://localhost:43043/{MonBranding.Current.OpcUaEndpointPostfix}";

		[MonAspectSettings(RelatedProperties = new[] { nameof(EndpointUrl)})]
		private string _endpointUrl = DEFAULT_ENDPOINT_URL;

		public const MonOpcUaClientSecurityPolicyMode DEFAULT_SECURITY_POLICY_MODE = MonOpcUaClientSecurityPolicyMode.None;
		/// <summary>
		/// Both security fields name both properties, because the SecurityPolicyMode setter also
		/// writes _securityPolicy.
		/// </summary>
		[MonAspectSettings(RelatedProperties = new[] { nameof(SecurityPolicy), nameof(SecurityPolicyMode)})]
		private MonOpcUaClientSecurityPolicyMode _securityPolicyMode = DEFAULT_SECURITY_POLICY_MODE;

		public const MonOpcUaClientSecurityPolicy DEFAULT_SECURITY_POLICY = MonOpcUaClientSecurityPolicy.None;
		[MonAspectSettings(RelatedProperties = new[] { nameof(SecurityPolicy), nameof(SecurityPolicyMode)})]
		private MonOpcUaClientSecurityPolicy _securityPolicy = DEFAULT_SECURITY_POLICY;

		[MonAspectSettings(RelatedProperties = new[] { nameof(SecurityCertificate)})]
		private MonX509Bundle _securityCertificate;

		/// <summary>
		/// Seconds. This default equals MIN_RECONNECT_INTERVAL.
		/// </summary>
		public const int DEFAULT_RECONNECT_INTERVAL = 5;
		[MonAspectSettings(RelatedProperties = new[] { nameof(ReconnectInterval)})]
		private int _reconnectInterval = DEFAULT_RECONNECT_INTERVAL;

		public const MonSslVerificationMode DEFAULT_CERTIFICATE_VERIFICATION_MODE = MonSslVerificationMode.CustomCa;
		[MonAspectSettings(RelatedProperties = new[] { nameof(CertificateVerificationMode)})]
		private MonSslVerificationMode _certificateVerificationMode = DEFAULT_CERTIFICATE_VERIFICATION_MODE;

		/// <summary>
		/// Readonly and assigned only in the constructors. The null checks elsewhere guard against
		/// it being unset.
		/// </summary>
		private readonly MonX509OpcUaClientCertificateCollection _trustedCertificateCollection;


		public const string CONNECTION_TIMEOUT_DISPLAY_NAME = "Connection Timeout (ms)";

		/// <summary>
		/// Bounds passed to the greater-than and less-than validations on ConnectionTimeout.
		/// </summary>
		public const int MIN_CONNECTION_TIMEOUT = 1000;
		public const int MAX_CONNECTION_TIMEOUT = 60000;


		public const string SESSION_TIMEOUT_DISPLAY_NAME = "Session Timeout (s)";
		public const int MIN_SESSION_TIMEOUT = 60;
		public const int MAX_SESSION_TIMEOUT = 3600;

		public const string CHANNEL_RENEWAL_TIMEOUT_DISPLAY_NAME = "Channel Renewal Timeout (s)";
		public const int MIN_CHANNEL_RENEWAL_TIMEOUT = 600;
		public const int MAX_CHANNEL_RENEWAL_TIMEOUT = 3600;

		public const string WATCHDOG_INTERVAL_DISPLAY_NAME = "Watchdog Interval (ms)";
		public const int MIN_WATCHDOG_INTERVAL = 1000;
		public const int MAX_WATCHDOG_INTERVAL = 60000;

		public const string RECONNECT_INTERVAL_DISPLAY_NAME = "Reconnect Interval (s)";
		public const int MIN_RECONNECT_INTERVAL = 5;
		public const int MAX_RECONNECT_INTERVAL = 600;

		public const string AUTHENTICATION_MODE_DISPLAY_NAME = "Authentication";

		public const string USERNAME_DISPLAY_NAME = "Username";

		public const string PASSWORD_DISPLAY_NAME = "Password";

		public const string ENDPOINT_URL_DISPLAY_NAME = "Endpoint URL";

		public const string SECURITY_POLICY_MODE_POLICY_DISPLAY_NAME = "Security Mode";

		public const string SECURITY_POLICY_DISPLAY_NAME = "Security Policy";

		public const string SECURITY_CERTIFICATE_DISPLAY_NAME = "Own Certificate";

		/// <summary>
		/// RequestTimeout has only this upper bound in its validation; no lower bound is declared
		/// here.
		/// </summary>
		public const int MAX_REQUEST_TIMEOUT_MS = 120_000;

		public const string CERTIFICATE_VERIFICATION_MODE_DISPLAY_NAME = "Verification Mode";


		/// <summary>
		/// Plain stored value. The attributes supply validation, permission and grouping.
		/// </summary>
		[MonCallerAccess]
		[MonIntGreaterThanValidation(FieldName = CONNECTION_TIMEOUT_DISPLAY_NAME, Second = MIN_CONNECTION_TIMEOUT)]
		[MonIntLessThanValidation(FieldName = CONNECTION_TIMEOUT_DISPLAY_NAME, Second = MAX_CONNECTION_TIMEOUT)]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(CONNECTION_TIMEOUT_DISPLAY_NAME)]
		[Category("General")]
		[MonSubCategory("Session")]
		public int ConnectionTimeout
		{
			get { return _connectionTimeout; }
			set { _connectionTimeout = value; }
		}

		[MonCallerAccess]
		[MonIntGreaterThanValidation(FieldName = SESSION_TIMEOUT_DISPLAY_NAME, Second = MIN_SESSION_TIMEOUT)]
		[MonIntLessThanValidation(FieldName = SESSION_TIMEOUT_DISPLAY_NAME, Second = MAX_SESSION_TIMEOUT)]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(SESSION_TIMEOUT_DISPLAY_NAME)]
		[Category("General")]
		[MonSubCategory("Session")]
		public int SessionTimeout
		{
			get { return _sessionTimeout; }
			set { _sessionTimeout = value; }
		}

		[MonCallerAccess]
		[MonIntGreaterThanValidation(FieldName = CHANNEL_RENEWAL_TIMEOUT_DISPLAY_NAME, Second = MIN_CHANNEL_RENEWAL_TIMEOUT)]
		[MonIntLessThanValidation(FieldName = CHANNEL_RENEWAL_TIMEOUT_DISPLAY_NAME, Second = MAX_CHANNEL_RENEWAL_TIMEOUT)]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(CHANNEL_RENEWAL_TIMEOUT_DISPLAY_NAME)]
		[Category("General")]
		[MonSubCategory("Session")]
		public int ChannelRenewalTimeout
		{
			get { return _channelRenewalTimeout; }
			set { _channelRenewalTimeout = value; }
		}

		[MonCallerAccess]
		[MonIntGreaterThanValidation(FieldName = WATCHDOG_INTERVAL_DISPLAY_NAME, Second = MIN_WATCHDOG_INTERVAL)]
		[MonIntLessThanValidation(FieldName = WATCHDOG_INTERVAL_DISPLAY_NAME, Second = MAX_WATCHDOG_INTERVAL)]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(WATCHDOG_INTERVAL_DISPLAY_NAME)]
		[Category("General")]
		[MonSubCategory("Session")]
		public int WatchdogInterval
		{
			get { return _watchdogInterval; }
			set { _watchdogInterval = value; }
		}

		[MonCallerAccess]
		[MonIntGreaterThanValidation(FieldName = RECONNECT_INTERVAL_DISPLAY_NAME, Second = MIN_RECONNECT_INTERVAL)]
		[MonIntLessThanValidation(FieldName = RECONNECT_INTERVAL_DISPLAY_NAME, Second = MAX_RECONNECT_INTERVAL)]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(RECONNECT_INTERVAL_DISPLAY_NAME)]
		[Category("General")]
		[MonSubCategory("Session")]
		public int ReconnectInterval
		{
			get { return _reconnectInterval; }
			set { _reconnectInterval = value; }
		}

		[MonCallerAccess]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(AUTHENTICATION_MODE_DISPLAY_NAME)]
		[Category("Security")]
		public MonOpcUaClientAuthMode AuthenticationMode
		{
			get { return _authenticationMode; }
			set { _authenticationMode = value; }
		}

		[MonCallerAccess]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(USERNAME_DISPLAY_NAME)]
		[Category("Security")]
		public string Username
		{
			get { return _username; }
			set { _username = value; }
		}

		/// <summary>
		/// The password is hidden in transactions and skipped when serialized for clients. Other
		/// JSON serialization goes through MonXorEncryptJsonConverter.
		/// </summary>
		[MonCallerAccess]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonTransactionSettings(Hide = true)]
		[MonJsonMemberSettings(IgnoreSerializationForClient = true)]
		[JsonConverter(typeof (MonXorEncryptJsonConverter))]
		[DisplayName(PASSWORD_DISPLAY_NAME)]
		[Category("Security")]
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

		[MonCallerAccess]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(ENDPOINT_URL_DISPLAY_NAME)]
		[Category("General")]
		[MonSubCategory("Main")]
		public string EndpointUrl
		{
			get { return _endpointUrl; }
			set { _endpointUrl = value; }
		}

		[MonCallerAccess]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(SECURITY_POLICY_MODE_POLICY_DISPLAY_NAME)]
		[Category("General")]
		[MonSubCategory("Main")]
		public MonOpcUaClientSecurityPolicyMode SecurityPolicyMode
		{
			get { return _securityPolicyMode; }
			set
			{
				// The mode is stored first, and the policy is then derived from it.
				_securityPolicyMode = value;

				// Mode None always resets the policy to None.
				if (_securityPolicyMode == MonOpcUaClientSecurityPolicyMode.None)
				{
					_securityPolicy = MonOpcUaClientSecurityPolicy.None;
					return;
				}

				// Any other mode overwrites the policy with Basic256Sha256. For example, setting
				// SecurityPolicy and then SecurityPolicyMode to a non-None mode leaves
				// Basic256Sha256, so set the mode before the policy.
				_securityPolicy = MonOpcUaClientSecurityPolicy.Basic256Sha256;
			}
		}

		[MonCallerAccess]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(SECURITY_POLICY_DISPLAY_NAME)]
		[Category("General")]
		[MonSubCategory("Main")]
		public MonOpcUaClientSecurityPolicy SecurityPolicy
		{
			get { return _securityPolicy; }
			set { _securityPolicy = value; }
		}

		/// <summary>
		/// The bundle is checked by the private-key validation. Transaction writes go through
		/// MonX509BundleHidePrivateKeyInterceptor, and client JSON uses
		/// MonX509BundleHidePrivateKeyJsonConverter.
		/// </summary>
		[MonCallerAccess(IsAllowed = true)]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(SECURITY_CERTIFICATE_DISPLAY_NAME)]
		[MonX509BundlePrivateKeyValidation]
		[MonTransactionSettings(WriteInterceptor = typeof (MonX509BundleHidePrivateKeyInterceptor))]
		[MonJsonMemberSettings(ClientConverter = typeof (MonX509BundleHidePrivateKeyJsonConverter))]
		[Category("Security")]
		public MonX509Bundle SecurityCertificate
		{
			get { return _securityCertificate; }
			set { _securityCertificate = value; }
		}

		[MonCallerAccess(IsAllowed = true)]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[MonIntLessThanValidation(Second = MAX_REQUEST_TIMEOUT_MS, FieldName = "Request Timeout (ms)")]
		[DisplayName("Request Timeout (ms)")]
		[Category("General")]
		[MonSubCategory("Session")]
		public override int RequestTimeout
		{
			// Storage stays in the base class; this override only adds the attributes and the
			// upper bound.
			get { return base.RequestTimeout; }
			set { base.RequestTimeout = value; }
		}

		[MonChildContainer]
		[Category("Server Certificates")]
		public MonX509Certificate[] Certificates
		{
			get
			{
				// The snapshot is taken under Context.SyncRoot so it is not read while other code
				// holding that lock changes the collection.
				lock (Context.SyncRoot)
				{
					if (_trustedCertificateCollection == null)
					{
						return Array.Empty<MonX509Certificate>();
					}

					// ToArray returns a new array, so changing the result does not change the
					// collection.
					return _trustedCertificateCollection.ToArray();
				}
			}
		}

		[MonCallerAccess]
		[MonPermission(MonDevicePermissions.UpdateDevice)]
		[DisplayName(CERTIFICATE_VERIFICATION_MODE_DISPLAY_NAME)]
		[Category("Server Certificates")]
		public MonSslVerificationMode CertificateVerificationMode
		{
			get { return _certificateVerificationMode; }
			set { _certificateVerificationMode = value; }
		}

		#endregion


		//--------------------------------------------------------------
		// Constructors
		//--------------------------------------------------------------

		#region Constructors

		protected MonOpcUaClientPrimaryDevice(IMonContext context, MonTextId id, MonInstanceOptions options)
			: base(context, id, options)
		{
			// A device built this way starts with an empty certificate collection owned by this
			// device.
			_trustedCertificateCollection = new MonX509OpcUaClientCertificateCollection(this, Array.Empty<MonX509Certificate>());
		}

		protected MonOpcUaClientPrimaryDevice(MonTextId id, MonObjectStamp stamp, MonOpcUaClientSubDevice[] subDevices, MonX509Certificate[] certificates)
			: base(id, stamp, subDevices)
		{
			// A device built from an id, stamp and sub-devices starts with the supplied
			// certificates in its collection.
			_trustedCertificateCollection = new MonX509OpcUaClientCertificateCollection(this, certificates);
		}

		#endregion
	}
}
