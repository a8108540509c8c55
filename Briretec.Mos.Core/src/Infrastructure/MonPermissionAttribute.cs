/*
 * Attribute declaring the permissions that a method or property needs, with one permission
 * category per instance. Each constructor fills one of the eight category properties and leaves
 * the other seven at their enum default. AllowMultiple lets a member carry several instances, so
 * it can name several categories. UnwrapPermissions returns all eight values as Enum, so callers
 * can treat them alike.
 */
using Briretec.Mos.Core.Permissions;
using System;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Infrastructure
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
	public sealed class MonPermissionAttribute : Attribute
	{
		public MonPermissionAttribute(MonGeneralPermissions permissions)
		{
			GeneralPermissions = permissions;
		}

		public MonPermissionAttribute(MonSecurityPermissions permissions)
		{
			SecurityPermissions = permissions;
		}

		public MonPermissionAttribute(MonDevicePermissions permissions)
		{
			DevicePermissions = permissions;
		}

		public MonPermissionAttribute(MonTagPermissions permissions)
		{
			TagPermissions = permissions;
		}

		public MonPermissionAttribute(MonOpcUaPermissions permissions)
		{
			OpcUaPermissions = permissions;
		}

		public MonPermissionAttribute(MonTimeSeriesPermissions permissions)
		{
			TimeSeriesPermissions = permissions;
		}

		public MonPermissionAttribute(MonStorePermissions permissions)
		{
			StorePermissions = permissions;
		}

		public MonPermissionAttribute(MonScriptPermissions permissions)
		{
			ScriptPermissions = permissions;
		}

		/// <summary>
		/// Leaves every category at its default; IsDynamic can still be set as a named argument.
		/// </summary>
		public MonPermissionAttribute() { }

		public MonSecurityPermissions SecurityPermissions { get; private set; }
		public MonGeneralPermissions GeneralPermissions { get; private set; }
		public MonDevicePermissions DevicePermissions { get; private set; }
		public MonTagPermissions TagPermissions { get; private set; }
		public MonOpcUaPermissions OpcUaPermissions { get; private set; }
		public MonTimeSeriesPermissions TimeSeriesPermissions { get; private set; }
		public MonStorePermissions StorePermissions { get; private set; }
		public MonScriptPermissions ScriptPermissions { get; private set; }
		public bool IsDynamic { get; set; }

		public IEnumerable<Enum> UnwrapPermissions()
		{
			// All eight values come back in a fixed order starting with General. Unset categories
			// are included as their default values, so callers see them too.
			return new Enum[]
			{
				GeneralPermissions,
				SecurityPermissions, DevicePermissions,
				TagPermissions, OpcUaPermissions, TimeSeriesPermissions,
				StorePermissions, ScriptPermissions
			};
		}
	}
}
