/*
 * Defines an abstract generic base for method argument objects, each holding an ID (shown as
 * "Name"), a description and a data type. Each property reads and writes a private backing field,
 * and its attributes declare the permission, caller access, display name and JSON name that apply
 * to it. Both constructors pass their arguments straight to the base class.
 */
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Method
{
  [MonObjectMetadata(typeof(MonObjectMetadata), "MethodArgumentGeneric2Properties")]
  public abstract class MonMethodArgument<TPrototype, TRuntime> : MonTextIdObject<MonExpression, TRuntime, TPrototype>, IMonMethodArgument
    where TPrototype : IMonMethodArgumentPrototype where TRuntime : IMonRuntimeObject
  {
    /// <summary>
    /// Gives every new argument a data type of Double until one is assigned.
    /// </summary>
    public static readonly MonDataType DEFAULT_DATA_TYPE = MonDataType.Double;

    /// <summary>
    /// Has the same value as the JSON name on Description, so it can refer to that serialized key.
    /// </summary>
    public const string DESCRIPTION_MIN_NAME = "dsc";

    [MonAspectSettings(RelatedProperties = new string[] { "ID" })]
    private MonTextId _id;

    [MonAspectSettings(RelatedProperties = new string[] { "Description" })]
    private string _description;

    /// <summary>
    /// Starts from DEFAULT_DATA_TYPE.
    /// </summary>
    [MonAspectSettings(RelatedProperties = new string[] { "DataType" })]
    private MonDataType _dataType = MonMethodArgument<TPrototype, TRuntime>.DEFAULT_DATA_TYPE;

    [MonPermission(MonScriptPermissions.UpdateExpression)]
    [MonCallerAccess(IsAllowed = true)]
    [System.ComponentModel.DisplayName("Name")]
    public override MonTextId ID { get => _id; set => _id = value; }

    [MonPermission(MonScriptPermissions.UpdateExpression)]
    [MonCallerAccess(IsAllowed = true)]
    [System.ComponentModel.DisplayName("Description")]
    [Newtonsoft.Json.JsonProperty("dsc")]
    public string Description { get => _description; set => _description = value; }

    [MonPermission(MonScriptPermissions.UpdateExpression)]
    [MonCallerAccess(IsAllowed = true)]
    [System.ComponentModel.DisplayName("Data Type")]
    [MonNotNullValidation(FieldName = "Data Type")]
    [Newtonsoft.Json.JsonProperty("DT")]
    [Newtonsoft.Json.JsonConverter(typeof(MonDataTypeJsonConverter))]
    public MonDataType DataType { get => _dataType; set => _dataType = value; }

    protected MonMethodArgument(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
    {
    }

    /// <summary>
    /// Takes a MonObjectStamp instead of a context and options.
    /// </summary>
    protected MonMethodArgument(MonTextId id, MonObjectStamp stamp) : base(id, stamp)
    {
    }
  }
}
