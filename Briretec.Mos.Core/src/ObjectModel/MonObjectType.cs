/*
 * Lists object kinds as a long-backed enum. Each value is implicit and counts up from zero in
 * declaration order.
 */
namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A type of object in the object tree
    /// </summary>
    public enum MonObjectType : long
    {
        User,
        Role,
        SecurityManager,
        UserRole,
        TagsManager,
        TagGroup,
        Tag,
        ValueConverter,
        DeviceManager,
        DeviceGroup,
        Device,
        DataAddress,
        DataAddressPart,
        OpcUaManager,
        OpcUaSecurityPolicy,
        ReferenceInfo,
        OpcUaEndpoint,
        Certificate,
        OpcUaPlanItem,
        ServerManager,
        /// <summary>
        /// Unused entries keep their places; removing this one would turn StoreManager from 21 into
        /// 20 and shift every later value down.
        /// </summary>
        Unused_HiManager,
        StoreManager,
        Unused_Hi2,
        TimeSeriesManager,
        TimeSeries,
        TimeSeriesGroup,
        StoreProvider,
        StoreAddress,
        ScriptManager,
        Module,
        ExpressionManager_Unused,
        ExpressionGroup,
        Expression,
        IncludedModule,
        ClientRight,
        ExpressionTrigger,
        OpcUaAlias,
        MonMethodInputArgument,
        MonMethodOutputArgument,
        RestParameter_Unused,
        /// <summary>
        /// DevicePart is last, so it takes 40 without moving any earlier value.
        /// </summary>
        DevicePart
    }
}
