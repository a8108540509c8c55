/*
 * Holds an ODBC variable address as a prototype that can be serialized and later turned back into
 * a live variable on a tag. The prototype is created either from an existing variable or from
 * JSON. CreateObject builds the variable and attaches it to its owning tag in one step.
 */
using Newtonsoft.Json;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonOdbcVariablePrototype
        : MonVariableAddressPrototype<MonOdbcVariable>
        , IMonOdbcVariablePrototype
    {
        public MonOdbcVariablePrototype(MonOdbcVariable original, MonPrototypeSettings settings) 
            : base(original, settings)
        {
        }
        /// <summary>
        /// Newtonsoft.Json calls this constructor during deserialization, binding the child
        /// prototypes, settings and data type by parameter name.
        /// </summary>
        [JsonConstructor]
        public MonOdbcVariablePrototype(
            IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings,
            MonDataType dataType
            )
            :  base( childPrototypes, settings, dataType)
        {
        }
        /// <summary>
        /// Unlike the columnar prototype, this one passes its own DataType both to the new variable
        /// and to SetDataAddressCore. The variable is therefore attached with the same type it was
        /// created with.
        /// </summary>
        protected override MonOdbcVariable CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var result = new MonOdbcVariable(owner.Context, DataType, options);
            owner.SetDataAddressCore(result, this.DataType);
            return result;
        }   
        public override MonConnectorType ConnectorType
        {
            get
            {
                return MonConnectorType.Odbc;
            }
        }          
        
    }
}
