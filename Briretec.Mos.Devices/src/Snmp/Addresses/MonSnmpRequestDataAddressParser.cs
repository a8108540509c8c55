/*
 * Parses a textual SNMP request address such as ".1.3.6.1@TYPE" into a
 * MonSnmpRequestDataAddressPrototype. The part before '@' becomes an array of unsigned OID
 * sub-identifiers, and the optional part after it is looked up in MonDataType.DataTypes. The input
 * is trimmed at the end and uppercased before splitting, so the type lookup always receives an
 * uppercase token.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using System;
using System.Collections.Generic;
using System.Globalization;
namespace Briretec.Mos.Devices.Snmp.Addresses
{
    public class MonSnmpRequestDataAddressParser : MonDataAddressParser<MonSnmpRequestDataAddressPrototype>
    {
        public const char OID_SEPARATOR = '.';
		public override MonSnmpRequestDataAddressPrototype Parse(string input, MonPrototypeSettings settings)
        {
            if (String.IsNullOrWhiteSpace(input))
            {
                throw new ArgumentException(Properties.Resources.DataAddressParser_InputStringCantBeEmpty);
            }
			List<uint> oid = new List<uint>();
			// The text is uppercased with the invariant culture before splitting, so "1.3.6@abc"
			// gives the two parts "1.3.6" and "ABC".
			var splitedByTypeInput = input.TrimEnd().ToUpper(CultureInfo.InvariantCulture).Split('@');
            // More than one '@' gives more than two parts and is rejected.
            if (splitedByTypeInput.Length > 2)
                throw new ArgumentException(Properties.Resources.MonS7DataAddressParser_InputStringHasSyntaxError);
            if (String.IsNullOrEmpty(splitedByTypeInput[0]))
				throw new ArgumentException(Properties.Resources.MonS7DataAddressParser_InputStringHasSyntaxError);			
			var inputSplitByDots = splitedByTypeInput[0].Split(OID_SEPARATOR);
			for(int i = 0; i < inputSplitByDots.Length; i++)
			{
				var oidPart = inputSplitByDots[i];
				//skip first empty string
				if(i == 0 && inputSplitByDots[i] == String.Empty)
					continue;
				if(UInt32.TryParse(oidPart, out var oidPartValue))	
					oid.Add(oidPartValue);				
				else
					throw new ArgumentException(Properties.Resources.MonS7DataAddressParser_InputStringHasSyntaxError);
			}
			if (splitedByTypeInput.Length == 2)
            {
                string typeToken = splitedByTypeInput[1];

                if (!MonDataType.DataTypes.ContainsKey(typeToken))
                {
                    throw new ArgumentException(String.Format(Properties.Resources.MonModbusDataAddressParser_DataTypeCantBeRecognized, typeToken));
                }

                var dType = MonDataType.DataTypes[typeToken];

                return new MonSnmpRequestDataAddressPrototype(settings, oid.ToArray(), dType);
            }
            // Without an '@' suffix, the prototype is built by the overload that takes no data
            // type.
            return new MonSnmpRequestDataAddressPrototype(settings, oid.ToArray());
        }
    }
}
