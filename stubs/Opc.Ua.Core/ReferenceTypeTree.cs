// Plain in-process stand-in for the OPC UA stack: the supertypes of the standard reference types,
// used to match a browse filter with its subtypes.
using System.Collections.Generic;

namespace Opc.Ua
{
    internal static class ReferenceTypeTree
    {
        // subtype -> supertype (i=31 References is the root)
        private static readonly Dictionary<uint, uint> s_supertypes = new Dictionary<uint, uint>
        {
            { 32, 31 }, // NonHierarchicalReferences
            { 33, 31 }, // HierarchicalReferences
            { 34, 33 }, // HasChild
            { 35, 33 }, // Organizes
            { 36, 33 }, // HasEventSource
            { 48, 36 }, // HasNotifier
            { 44, 34 }, // Aggregates
            { 45, 34 }, // HasSubtype
            { 46, 44 }, // HasProperty
            { 47, 44 }, // HasComponent
            { 49, 47 }, // HasOrderedComponent
            { 37, 32 }, // HasModellingRule
            { 38, 32 }, // HasEncoding
            { 39, 32 }, // HasDescription
            { 40, 32 }, // HasTypeDefinition
            { 41, 32 }, // GeneratesEvent
        };

        /// <summary>True when the reference type is the expected one or, with subtypes, derives from it.</summary>
        public static bool Matches(NodeId referenceTypeId, NodeId expected, bool includeSubtypes)
        {
            if (NodeId.IsNull(expected))
            {
                return true;
            }

            if (referenceTypeId == expected)
            {
                return true;
            }

            if (!includeSubtypes || NodeId.IsNull(referenceTypeId) ||
                referenceTypeId.NamespaceIndex != 0 || referenceTypeId.IdType != IdType.Numeric ||
                expected.NamespaceIndex != 0 || expected.IdType != IdType.Numeric)
            {
                return false;
            }

            var target = (uint)expected.Identifier;
            var current = (uint)referenceTypeId.Identifier;

            while (s_supertypes.TryGetValue(current, out var super))
            {
                if (super == target)
                {
                    return true;
                }

                current = super;
            }

            return false;
        }
    }
}
