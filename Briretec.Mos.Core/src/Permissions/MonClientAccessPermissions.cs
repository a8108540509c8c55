using System;
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.TypeConverters;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.Permissions
{
    /// <summary>
    /// Client's access permissions
    /// </summary>
    [Flags, System.ComponentModel.TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum MonClientAccessPermissions : long
    {
        /// <summary>
        /// All of access permissions are denied 
        /// </summary>
        [MonDisplayName(Name = "None")]
        None = 0,

        /// <summary>
        /// Descriptive name: 'Read Value' - the client can read a value from the tag, device tag or OPC UA tag,
        /// time series, etc.
        /// </summary>
        [MonDisplayName(Name = "Read Value")]
        [MonClientPermissionVisibility(HiddenCategories = new[]{MonClientAccessCategory.Security,
            MonClientAccessCategory.Devices, MonClientAccessCategory.Stores})]
        ReadValue = 0b1,

        /// <summary>
        /// Descriptive name: 'Write Value' - the client can change values of device tags, time series, etc.
        /// </summary>
        [MonDisplayName(Name = "Write Value")]
        [MonClientPermissionVisibility(HiddenCategories = new[]{MonClientAccessCategory.Security,
            MonClientAccessCategory.Devices, MonClientAccessCategory.TimeSeries, MonClientAccessCategory.Stores, 
            MonClientAccessCategory.Scripts})]
        WriteValue = 0b1 << 1,

        /// <summary>
        /// Descriptive name: 'Browsing' - the client can browse tags and get the TAG tree to display.
        /// </summary>
        [MonDisplayName(Name = "Browsing")]
        Browsing = 0b1 << 2,

        /// <summary>
        /// Descriptive name: 'Read Diagnostics' - the client can read a tag/node/time series/etc.
        /// </summary>
        [MonDisplayName(Name = "Read Diagnostic")]
        [MonClientPermissionVisibility(HiddenCategories = new[]{MonClientAccessCategory.Security, 
            MonClientAccessCategory.Tags, MonClientAccessCategory.TimeSeries, MonClientAccessCategory.Scripts})]
        ReadDiagnostic = 0b1 << 3,

        /// <summary>
        /// Descriptive name: 'Write Diagnostics' - the client can change some attributes/properties of a tag/node/time series/etc.
        /// </summary>
        [MonDisplayName(Name = "Write Diagnostic")]
        [MonClientPermissionVisibility(HiddenCategories = new[]{MonClientAccessCategory.Security,
            MonClientAccessCategory.Tags, MonClientAccessCategory.TimeSeries, MonClientAccessCategory.Scripts})]
        WriteDiagnostic = 0b1 << 4,

        /// <summary>
        /// Descriptive name: 'Execute/Run' - the client can start, pause or stop something (e.g. a device, a script, etc.)
        /// </summary>
        [MonDisplayName(Name = "Execute/Run")]
        [MonClientPermissionVisibility(HiddenCategories = new[]{MonClientAccessCategory.Security, 
            MonClientAccessCategory.Tags, MonClientAccessCategory.TimeSeries, MonClientAccessCategory.Stores})]
        Execute = 0b1 << 5,

        /// <summary>
        /// Descriptive name: 'Read Setting' - the client can read some settings of device/tag/node/time series/etc.
        /// </summary>
        [MonDisplayName(Name = "Read Setting")]
        ReadSetting = 0b1 << 6,

        /// <summary>
        /// Descriptive name: 'Write Setting' - the client can change some settings of device/tag/node/time series/etc.
        /// </summary>
        [MonDisplayName(Name = "Write Setting")]
        WriteSetting = 0b1 << 7,

        /// <summary>
        /// Descriptive name: 'Read History' - the client can request historical attributes of the system
        /// </summary>
        [MonDisplayName(Name = "Read History")]
        [MonClientPermissionVisibility(HiddenCategories = new[]{MonClientAccessCategory.Devices, 
            MonClientAccessCategory.Scripts, MonClientAccessCategory.Security, MonClientAccessCategory.Stores})]
        ReadHistory = 0b1 << 8,

        /// <summary>
        /// All of access permissions are approved
        /// </summary>
        [MonDisplayName(Name = "All")]
        All = ~None
    }

    /// <summary>
    /// Sets access mask to <see cref="MonData"/>
    /// </summary>
    [Flags, System.ComponentModel.TypeConverter(typeof(EnumDescriptionTypeConverter))]
    [Obsolete("Deprecated. Used only for MonJsonData. Actual MonClientAccessPermissions.")]
    public enum MonDataAccessPermissionsObsolete : long
    {
        /// <summary>
        /// All of access permissions are denied 
        /// </summary>
        None = 0,
        /// <summary>
        /// Descriptive name: 'Read Value' - the client can read a value from the tag, device tag or OPC UA tag,
        /// time series, etc.
        /// </summary>
        [MonDisplayName(Name = "Read Value")]
        Read = 0b1,
        /// <summary>
        /// Descriptive name: 'Write Value' - the client can change values of device tags, time series, etc.
        /// </summary>
        [MonDisplayName(Name = "Write Value")]
        Write = 0b1 << 1,
        /// <summary>
        /// Descriptive name: 'Browsing' - the client can browse tags and get the TAG tree to display.
        /// </summary>
        [MonDisplayName(Name = "Browsing")]
        Browsing = 0b1 << 2,
        /// <summary>
        /// Descriptive name: 'Write Diagnostics' - the client can change some attributes/properties of a tag/node/time series/etc.
        /// </summary>
        [MonDisplayName(Name = "Write Diagnostics")]
        WriteDiagnostics = 0b1 << 3,
        /// <summary>
        /// All of access permissions are approved
        /// </summary>
        [MonDisplayName(Name = "All")]
        All = ~None
    }

    /// <summary>
    /// Devices access permissions
    /// </summary>
    [Flags, System.ComponentModel.TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum MonDevicePermissions : long
    {
        /// <summary>
        /// All of access permissions are denied 
        /// </summary>
        [MonDisplayName(Name = "None")]
        None = 0,

        /// <summary>
        /// Descriptive name: 'Create Device' - the client can create new devices
        /// </summary>
        [MonDisplayName(Name = "Create Device")]
        CreateDevice = 0b1,

        /// <summary>
        /// Descriptive name: 'Update Device' - the client can modify settings of devices
        /// </summary>
        [MonDisplayName(Name = "Update Device")]
        UpdateDevice = 0b1 << 1,

        /// <summary>
        /// Descriptive name: 'Delete Device' - the client can delete devices
        /// </summary>
        [MonDisplayName(Name = "Delete Device")]
        DeleteDevice = 0b1 << 2,

        /// <summary>
        /// Descriptive name: 'Run Command' - deprecated, replaced by <see cref="MonClientAccessPermissions"/>
        /// </summary>
        [MonDisplayName(Name = "Run Command")]
        [Obsolete("Deprecated use MonClientAccessPermissions instead")]
        RunCommandObsolete = 0b1 << 3,

        /// <summary>
        /// All of access permissions are approved
        /// </summary>
        [MonDisplayName(Name = "All")]
        All = ~None
    }

    /// <summary>
    /// General access permissions
    /// </summary>
    [Flags, System.ComponentModel.TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum MonGeneralPermissions : long
    {
        /// <summary>
        /// All of access permissions are denied 
        /// </summary>
        None = 0,

        /// <summary>
        /// Descriptive name: 'Connect|Sync' - the client can request to connect to the MOS;
        /// Get attributes of a system and parts of the system configuration
        /// </summary>
        [MonDisplayName(Name = "Connect, Sync")]
        ConnectOrSync = 0b1 << 1,

        /// <summary>
        /// Descriptive name: 'Upload Config' - the client can create a configuration backup and sent a request of 
        /// downloading the file
        /// </summary>
        [MonDisplayName(Name = "Upload Config")]
        UploadConfig = 0b1 << 2,

        /// <summary>
        /// Descriptive name: 'Upload License' - the client can upload new license file and sent a request of backup
        /// downloading
        /// </summary>
        [MonDisplayName(Name = "Upload License")]
        UploadLicense = 0b1 << 3,

        /// <summary>
        /// Descriptive name: 'Download Config' - the client can restore latest MOS file saved by the 'upload config'
        /// permission from some session, that's the same server.
        /// </summary>
        [MonDisplayName(Name = "Download Config")]
        DownloadConfig = 0b1 << 4,

        /// <summary>
        /// Descriptive name: 'Restart' - the client can reinitialize system services without restart the application.
        /// </summary>
        [MonDisplayName(Name = "Reinitialize")]
        Restart = 0b1 << 5,

        /// <summary>
        /// Descriptive name: 'Update Settings' - the client can update settings not associated with a tree structure:
        /// OPC UA manager settings and other.
        /// </summary>
        [MonDisplayName(Name = "Update Settings")]
        UpdateSettings = 0b1 << 6,

        /// <summary>
        /// All of access permissions are approved
        /// </summary>
        [MonDisplayName(Name = "All")]
        All = ~None
    }

    /// <summary>
    /// OPC UA server access permissions
    /// </summary>
    [Flags, System.ComponentModel.TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum MonOpcUaPermissions : long
    {
        /// <summary>
        /// All of OPC UA permissions are denied 
        /// </summary>
        None = 0,

        /// <summary>
        /// Descriptive name: 'Update Settings' - create/update/delete OPC UA manager settings
        /// </summary>
        [MonDisplayName(Name = "Update Settings")]
        UpdateSettings = 0b1,

        /// <summary>
        /// Descriptive name: 'Import Certificate' - create/update OPC UA manager certificates on server
        /// </summary>
        [MonDisplayName(Name = "Import Certificate")]
        AddCertificate = 0b1 << 1,

        /// <summary>
        /// Descriptive name: 'Delete Certificate' - remove OPC UA manager certificates from server
        /// </summary>
        [MonDisplayName(Name = "Delete Certificate")]
        DeleteCertificate = 0b1 << 2,

        /// <summary>
        /// Descriptive name: 'Trust|Reject Certificate' - change trusting options of OPC UA manager certificates
        /// </summary>
        [MonDisplayName(Name = "Trust/Reject Certificate")]
        TrustRejectCertificate = 0b1 << 3,

        /// <summary>
        /// All of OPC UA permissions are approved
        /// </summary>
        [MonDisplayName(Name = "All")]
        All = ~None
    }
}
