/*
 * Extends the address key built from a variable identifier with a settable value and address
 * qualifier carried alongside that key.
 */
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonVariableInfo : MonVariableAddressKey
    {
        public MonVariableInfo(string ident)
            : base(ident)
        {
        }

        public object Value { get; set; }

        public MonConnectorAddressQualifier Qualifier { get; set; }
    }
}
