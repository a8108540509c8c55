/*
 * Builds the text form of OPC UA client addresses and supplies shared constants, the default data
 * type and a byte-array comparer that compares contents. GetDisplayText chooses the node-id prefix
 * by testing the address against the string, numeric, Guid and opaque interfaces in that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
    /// <summary>
    /// Contains utilities specific to the OpcUaClient data address related classess.
    /// </summary>
    public static class MonOpcUaClientDataAddressUtils
    {
        /// <summary>
        /// Namespace index 0 is left out of the display text; any other index gets an ns= prefix.
        /// </summary>
        public const int MIN_NAMESPACE_INDEX = 0;
        public const string NAMESPACEINDEX_DISPLAY_NAME = "Namespace Index";

        /// <summary>
        /// Returns the formatted display text representing the specified address.
        /// </summary>
        /// <param name="address">The address to get a display text from.</param>
        /// <returns>The formatted address string.</returns>
        public static string GetDisplayText(IMonCommonOpcUaClientDataAddress address)
        {
            var displayText = String.Empty;

            if (address.NamespaceIndex != MIN_NAMESPACE_INDEX)
                displayText += String.Format("ns={0};", address.NamespaceIndex);

            // For example, namespace 2, string address Temp and data type Double give
            // ns=2;s=Temp@Double, while namespace 0 gives just s=Temp@Double.
            var villa = address as IMonCommonOpcUaClientStringDataAddress;
            if (villa != null)
            {
                displayText += String.Format("s={0}@{1}", villa.Address, villa.DataType.Name);
            }
            else
            {
                var villi = address as IMonCommonOpcUaClientNumericDataAddress;
                if (villi != null)
                {
                    displayText += String.Format("i={0}@{1}", villi.Address, villi.DataType.Name);
                }
                else
                {
                    var villg = address as IMonCommonOpcUaClientGuidDataAddress;
                    if (villg != null)
                    {
                        // The doubled braces are literal, so the Guid is shown wrapped in braces
                        // before the @ and the type name.
                        displayText += String.Format("g={{{0}}}@{1}", villg.Address, villg.DataType.Name);
                    }
                    else
                    {
                        var villb = address as IMonCommonOpcUaClientOpaqueDataAddress;
                        if (villb != null)
                        {
                            // Opaque addresses are byte arrays and are shown as Base64, so bytes
                            // 1, 2, 3 become b=AQID@ followed by the type name.
                            displayText += String.Format(
                                "b={0}@{1}", Convert.ToBase64String(villb.Address), villb.DataType.Name);
                        }
                        else
                        {
                            // An address that matches none of the four interfaces fails a debug
                            // assertion and then throws ArgumentException in every build.
                            Debug.Fail("Strange OpcUaClientDataAddress type.");
                            throw new ArgumentException("address");
                        }
                    }
                }
            }

            return displayText;
        }

        /// <summary>
        /// Double is the data type that a Guid address and a settings-only Guid prototype start
        /// with.
        /// </summary>
        public static readonly MonDataType DefaultDatatype = MonDataType.Double;

        public class MonByteArrayEqualityComparer : IEqualityComparer<byte[]>
        {
            public bool Equals(byte[] x, byte[] y)
            {
                // Two nulls are equal and a single null is not; otherwise the arrays must match in
                // length and in every byte.
                if (x == null && y == null)
                    return true;

                if (x == null || y == null)
                    return false;

                if (x.Length != y.Length)
                    return false;

                for (int ii = 0; ii < x.Length; ii++)
                {
                    if (!x[ii].Equals(y[ii]))
                        return false;
                }

                return true;
            }

            public int GetHashCode(byte[] obj)
            {
                // Each byte is boxed into an object array for the shared hash helper, so equal
                // contents give equal hashes; a null array throws from Enumerable.Cast.
                return
                    BriretecUtils.GetCustomHashCode(
                        obj.Cast<object>().ToArray());
            }
        }
    }
}
