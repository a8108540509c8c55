/*
 * A role's rights: one flags value per management area, each of which can take All to set every
 * bit. It also holds one MonClientAccessPermissions value per area for client access, and a
 * description.
 */
using Briretec.Mos.Core.Permissions;

namespace Briretec.Mos.Core.Security
{
    public interface IMonCommonRole
    {
        MonGeneralPermissions GeneralPermissions { get; set; }
        MonSecurityPermissions SecurityPermissions { get; set; }
        MonDevicePermissions DevicePermissions { get; set; }
        MonTagPermissions TagPermissions { get; set; }
        MonOpcUaPermissions OpcUaPermissions { get; set; }
        MonTimeSeriesPermissions TimeSeriesPermissions { get; set; }
        MonStorePermissions StorePermissions { get; set; }
        MonScriptPermissions ScriptPermissions { get; set; }

        /// <summary>
        /// These use MonClientAccessPermissions, the type that the obsolete
        /// ExecuteExpressionObsolete message names as its replacement.
        /// </summary>
        MonClientAccessPermissions SecurityClientPermissions { get; set; }
        MonClientAccessPermissions DeviceClientPermissions { get; set; }
        MonClientAccessPermissions TagClientPermissions { get; set; }
        MonClientAccessPermissions TimeSeriesClientPermissions { get; set; }
        MonClientAccessPermissions StoreClientPermissions { get; set; }
        MonClientAccessPermissions ScriptClientPermissions { get; set; }

        string Description { get; set; }
    }
}
