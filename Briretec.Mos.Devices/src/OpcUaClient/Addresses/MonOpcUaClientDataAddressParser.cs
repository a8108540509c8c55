/*
 * Turns text such as "ns=3;i=12@ushort" into an OPC UA client address prototype. The trimmed input
 * is split on ';' into an optional "ns=" namespace piece and an identifier piece. The identifier's
 * prefix picks one of four prototypes, checked in this order: numeric, GUID, base64 opaque or
 * string. An optional "@type" suffix sets the data type. Malformed shapes end in an
 * ArgumentException, while bad numbers, GUIDs or base64 text fail inside the framework parse calls
 * with their own exceptions.
 */
using System;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    public class MonOpcUaClientDataAddressParser : MonDataAddressParser<IMonOpcUaClientDataAddressPrototype>
    {
        /// <summary>
        /// Identifier prefixes. Each one also serves as a Split separator below, together with '@'
        /// for the data type suffix.
        /// </summary>
        public const string NumericPart = "i=";
        public const string GuidPart = "g={";
        public const string GuidClosedBrace = "}";
        public const string OpaquePart = "b=";
        public const string StringPart = "s=";

        //Example:use this string to parse it"ns=2;s=Demo.Static.Scalar.Double"

        public int MAX_ADDRESS_PARTS = 2;
        /// <summary>
        /// Allowed count of ';' pieces: the identifier alone, or a namespace piece plus the
        /// identifier.
        /// </summary>
        public int MIN_ADDRESS_PARTS = 1;
        /// <summary>
        /// Parses the specified string into an instance of <see cref="IMonOpcUaClientDataAddressPrototype" />.
        /// </summary>
        /// <param name="str">The string to parse.</param>
        /// <returns>An instance of <see cref="IMonOpcUaClientDataAddressPrototype" />.</returns>
        /// <exception cref="System.ArgumentException">
        /// Input string was empty.
        /// or
        /// Input string wasn't in one of the correct formatsnExamples/ns=2;i=12@ushortnns=2;g={09087e75-8e5e-499b-954f-f2a9603db28a}nns=3;s=85@UInt32nns=3;b=MzL//w==@Float
        /// or
        /// The specified data type cannot be recognized.
        /// </exception>
        public override IMonOpcUaClientDataAddressPrototype Parse(string str, MonPrototypeSettings settings)
        {
            // Null, empty or whitespace-only input is rejected before any splitting.
            if (string.IsNullOrWhiteSpace(str))
                throw new ArgumentException(Briretec.Mos.Devices.Properties.Resources.DataAddressParser_InputStringCantBeEmpty);

            string strTrimed = str.TrimStart().TrimEnd();
            // Empty pieces are dropped, so ";s=abc" and "s=abc;" each count as one piece and take
            // the default namespace.
            var parts = strTrimed.Split(";", StringSplitOptions.RemoveEmptyEntries);
            // More than two pieces, e.g. "ns=2;s=a;s=b", are rejected.
            if (parts.Length > MAX_ADDRESS_PARTS || parts.Length < MIN_ADDRESS_PARTS)
                throw new ArgumentException(
                    String.Format(Briretec.Mos.Devices.Properties.Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, strTrimed));
                                          
            // With two pieces the identifier is the second one, and the first must then be the
            // namespace.
            string addressStr = parts.Length == MAX_ADDRESS_PARTS ? parts[1] : parts[0];


            // Without an "ns=" piece the namespace index stays 0.
            ushort namespaceIndex = 0;
            string namespacePart = "ns=";
            if (parts.Length == MAX_ADDRESS_PARTS)
            {
                if (!parts[0].StartsWith(namespacePart))
                    throw new ArgumentException
                        (string.Format(Briretec.Mos.Devices.Properties.Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, strTrimed));
                // The text after "ns=" must parse as a ushort. "ns=70000" or a bare "ns=" fails
                // with the framework's overflow or format exception, not with ArgumentException.
                namespaceIndex = ushort.Parse(parts[0].Remove(0, namespacePart.Length));

            }


            // Check if string contains NumericPart
            if (addressStr.StartsWith(NumericPart))
            {
                // Splitting on "i=" and '@' turns "i=12@ushort" into ["12", "ushort"]. The number
                // is parsed before the piece count is checked, so a non-numeric value fails first.
                string[] addressParts = addressStr.Split(new string[] { NumericPart, '@'.ToString() }, StringSplitOptions.RemoveEmptyEntries);
                var address = new MonOpcUaClientNumericDataAddressPrototype(settings);
                address.Address = uint.Parse(addressParts[0]);
                address.NamespaceIndex = namespaceIndex;
                switch (addressParts.Length)
                {
                    case 1: return address;
                    case 2:
                        // Type names are matched upper-cased, so "ushort" is looked up as
                        // "USHORT".
                        var dataTypeName = addressParts[1].ToUpper();
                        if (!MonDataType.DataTypes.ContainsKey(dataTypeName))
                            throw new ArgumentException(string.Format(Briretec.Mos.Devices.Properties.Resources.MonModbusDataAddressParser_DataTypeCantBeRecognized, dataTypeName));
                        // A recognised type replaces the prototype's data type; without a suffix
                        // the prototype keeps the type it was constructed with.
                        address.DataType = MonDataType.DataTypes[dataTypeName];
                        return address;
                    // Three or more pieces, such as from a second '@', are rejected.
                    default:
                        throw new ArgumentException
                            (string.Format(Briretec.Mos.Devices.Properties.Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, strTrimed));
                }

            }

            // Check if string contains GuidPart
            if (addressStr.StartsWith(GuidPart))
            {
                // The closing brace is a separator too, so "g={guid}@Float" splits into the GUID
                // text and "Float".
                string[] addressParts = addressStr.Split(new string[] { GuidPart, GuidClosedBrace, '@'.ToString() }, StringSplitOptions.RemoveEmptyEntries);
                var address = new MonOpcUaClientGuidDataAddressPrototype(settings);
                switch (addressParts.Length)
                {
                    case 1:
                        address.Address = Guid.Parse(addressParts[0]);
                        address.NamespaceIndex = namespaceIndex;
                        return address;
                    case 2:
                        address.Address = Guid.Parse(addressParts[0]);
                        var dataTypeName = addressParts[1].ToUpper();
                        if (!MonDataType.DataTypes.ContainsKey(dataTypeName))
                            throw new ArgumentException(string.Format(Briretec.Mos.Devices.Properties.Resources.MonModbusDataAddressParser_DataTypeCantBeRecognized, dataTypeName));
                        address.DataType = MonDataType.DataTypes[dataTypeName];
                        address.NamespaceIndex = namespaceIndex;
                        return address;
                    default:
                        throw new ArgumentException
                            (string.Format(Briretec.Mos.Devices.Properties.Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, strTrimed));
                }



            }

            // Check if string contains OpaquePart
            if (addressStr.StartsWith(OpaquePart))
            {
                // The opaque identifier is base64 text decoded into bytes; invalid base64 fails in
                // the decoder.
                string[] addressParts = addressStr.Split(new string[] { OpaquePart, '@'.ToString() }, StringSplitOptions.RemoveEmptyEntries);
                var address = new MonOpcUaClientOpaqueDataAddressPrototype(settings);
                switch (addressParts.Length)
                {
                    case 1:
                        address.Address = Convert.FromBase64String(addressParts[0]);
                        address.NamespaceIndex = namespaceIndex;
                        return address;
                    case 2:
                        address.Address = Convert.FromBase64String(addressParts[0]);
                        var dataTypeName = addressParts[1].ToUpper();
                        if (!MonDataType.DataTypes.ContainsKey(dataTypeName))
                            throw new ArgumentException(string.Format(Briretec.Mos.Devices.Properties.Resources.MonModbusDataAddressParser_DataTypeCantBeRecognized, dataTypeName));
                        address.DataType = MonDataType.DataTypes[dataTypeName];
                        address.NamespaceIndex = namespaceIndex;
                        return address;
                    default:
                        throw new ArgumentException
                            (string.Format(Briretec.Mos.Devices.Properties.Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, strTrimed));
                }

            }

            // Check if string contains StringPart
            if (addressStr.StartsWith(StringPart))
            {
                // String identifiers are kept as written, but any '@' inside them counts as a type
                // separator.
                string[] addressParts = addressStr.Split(new string[] { StringPart, '@'.ToString() }, StringSplitOptions.RemoveEmptyEntries);
                var address = new MonOpcUaClientStringDataAddressPrototype(settings);
                switch (addressParts.Length)
                {
                    case 1:
                        address.Address = addressParts[0];
                        address.NamespaceIndex = namespaceIndex;
                        return address;
                    case 2:
                        address.Address = addressParts[0];
                        var dataTypeName = addressParts[1].ToUpper();
                        if (!MonDataType.DataTypes.ContainsKey(dataTypeName))
                            throw new ArgumentException(string.Format(Briretec.Mos.Devices.Properties.Resources.MonModbusDataAddressParser_DataTypeCantBeRecognized, dataTypeName));
                        address.DataType = MonDataType.DataTypes[dataTypeName];
                        address.NamespaceIndex = namespaceIndex;
                        return address;
                    default:
                        throw new ArgumentException
                            (string.Format(Briretec.Mos.Devices.Properties.Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, strTrimed));
                }
            }

            // Identifier pieces with none of the four prefixes end here.
            throw new ArgumentException
                            (string.Format(Briretec.Mos.Devices.Properties.Resources.MonModbusDataAddressParser_ExamplesOfCorrectAddresses, strTrimed));
        }
    }
}
