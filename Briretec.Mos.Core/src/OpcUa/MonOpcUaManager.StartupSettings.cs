/*
 * Exposes the OPC UA manager's adjustable settings as eleven public properties, each a plain get
 * and set over a private backing field. Attributes on every property give its display name, a
 * category and subcategory for grouping, the UpdateSettings permission and caller access. Nine
 * integers sit under "Startup Settings": one in "Session" and eight in "Transport Quotas". Two
 * boolean browsing flags sit under "Other". No accessor reads another setting, so they can be set
 * in any order.
 */
using Briretec.Common;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;
using MoreLinq;
using Newtonsoft.Json;
using Opc.Ua;
using Opc.Ua.Server;
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;


namespace Briretec.Mos.Core.OpcUa
{
	public sealed partial class MonOpcUaManager : MonManagerBase<IMonRuntimeOpcUaManager, MonOpcUaManagerPrototype>
	{
		#region Properties

		/// <summary>
		/// Each setting below stores its value in its backing field, which names the setting through
		/// MonAspectSettings, so a get returns the value last set. Changing one under the
		/// "Startup Settings" category only edits the stored configuration. The setters do no range
		/// checks, so zero or negative values pass through unchanged.
		/// </summary>
		[DisplayName("Max. Session Count")]
		[Category("Startup Settings")]
		[MonSubCategory("Session")]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[MonCallerAccess(IsAllowed = true)]
		public int MaxSessionCount
		{
			get => _maxSessionCount;
			set
			{
				// The assignment is the setter's whole effect: nothing here raises a change
				// notification or applies the new count to a running server.
				_maxSessionCount = value;
			}
		}

		/// <summary>
		/// Grouped under "Other" rather than "Startup Settings", so any code that selects settings
		/// by category keeps this flag apart from the startup values.
		/// </summary>
		[DisplayName("Browse Tag Properties")]
		[Category("Other")]
		[MonSubCategory("Browsing")]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[MonCallerAccess(IsAllowed = true)]
		public bool BrowseTagProperties
		{
			get => _browseTagProperties;
			set
			{
				_browseTagProperties = value;
			}
		}

		/// <summary>
		/// Separate from BrowseTagProperties: each browsing flag has its own backing field, and
		/// setting one leaves the other as it was.
		/// </summary>
		[DisplayName("Browse Tag Group Properties")]
		[Category("Other")]
		[MonSubCategory("Browsing")]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[MonCallerAccess(IsAllowed = true)]
		public bool BrowseTagGroupProperties
		{
			get => _browseTagGroupProperties;
			set
			{
				_browseTagGroupProperties = value;
			}
		}

		/// <summary>
		/// The display name states the unit as milliseconds; the stored int carries no unit, so a
		/// value of 60000 is shown as sixty seconds only by that convention.
		/// </summary>
		[DisplayName("Channel Lifetime (ms)")]
		[Category("Startup Settings")]
		[MonSubCategory("Transport Quotas")]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[MonCallerAccess(IsAllowed = true)]
		public int ChannelLifetime
		{
			get => _channelLifetime;
			set
			{
				_channelLifetime = value;
			}
		}

		/// <summary>
		/// Also shown in milliseconds. It is independent of ChannelLifetime, so nothing here keeps
		/// one below or above the other.
		/// </summary>
		[DisplayName("Operation Timeout (ms)")]
		[Category("Startup Settings")]
		[MonSubCategory("Transport Quotas")]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[MonCallerAccess(IsAllowed = true)]
		public int OperationTimeout
		{
			get => _operationTimeout;
			set
			{
				_operationTimeout = value;
			}
		}

		/// <summary>
		/// This is one of three length limits, with MaxByteStringLength and MaxArrayLength. Each is
		/// stored on its own with no cross-check.
		/// </summary>
		[DisplayName("Max. String Length")]
		[Category("Startup Settings")]
		[MonSubCategory("Transport Quotas")]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[MonCallerAccess(IsAllowed = true)]
		public int MaxStringLength
		{
			get => _maxStringLength;
			set
			{
				_maxStringLength = value;
			}
		}

		[DisplayName("Max. Byte String Length")]
		[Category("Startup Settings")]
		[MonSubCategory("Transport Quotas")]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[MonCallerAccess(IsAllowed = true)]
		public int MaxByteStringLength
		{
			get => _maxByteStringLength;
			set
			{
				_maxByteStringLength = value;
			}
		}

		[DisplayName("Max. Array Length")]
		[Category("Startup Settings")]
		[MonSubCategory("Transport Quotas")]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[MonCallerAccess(IsAllowed = true)]
		public int MaxArrayLength
		{
			get => _maxArrayLength;
			set
			{
				_maxArrayLength = value;
			}
		}

		/// <summary>
		/// Stored apart from MaxBufferSize. The setter lets the two hold any pair of values,
		/// including a message size larger than the buffer size.
		/// </summary>
		[DisplayName("Max. Message Size")]
		[Category("Startup Settings")]
		[MonSubCategory("Transport Quotas")]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[MonCallerAccess(IsAllowed = true)]
		public int MaxMessageSize
		{
			get => _maxMessageSize;
			set
			{
				_maxMessageSize = value;
			}

		}

		[DisplayName("Max. Buffer Size")]
		[Category("Startup Settings")]
		[MonSubCategory("Transport Quotas")]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[MonCallerAccess(IsAllowed = true)]
		public int MaxBufferSize
		{
			get => _maxBufferSize;
			set
			{
				_maxBufferSize = value;
			}
		}

		/// <summary>
		/// The third millisecond value, per its display name. It is not compared with
		/// ChannelLifetime when set.
		/// </summary>
		[DisplayName("Security Token Lifetime (ms)")]
		[Category("Startup Settings")]
		[MonSubCategory("Transport Quotas")]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[MonCallerAccess(IsAllowed = true)]
		public int SecurityTokenLifetime
		{
			get => _securityTokenLifetime;
			set
			{
				_securityTokenLifetime = value;
			}
		}

		#endregion
	}
}
