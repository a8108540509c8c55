/*
 * Pairs an object type with an id and orders such pairs, first by object type and then, only on a
 * tie, by id. The shared Instance can be reused anywhere because the comparer keeps no state.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Runtime
{
    public struct MonChildNodeInfo
    {
        public MonChildNodeInfo(MonObjectType objectType, [NotNull] MonIdBase id)
        {
            ObjectType = objectType;
            // A null id is rejected here, but a default-constructed struct still has a null Id.
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public MonObjectType ObjectType { get; }
        public MonIdBase Id { get; }
    }

    public class MonChildNodeComparer : IComparer<MonChildNodeInfo>
    {
        public static readonly MonChildNodeComparer Instance = new MonChildNodeComparer();
        public int Compare(MonChildNodeInfo x, MonChildNodeInfo y)
        {
            var object_type_compare_result = x.ObjectType.CompareTo(y.ObjectType);
            if (object_type_compare_result != 0) return object_type_compare_result;
            
            // The default comparer puts a null Id before any non-null one. Two nulls compare
            // equal.
            var object_id_compare_result = Comparer<MonIdBase>.Default.Compare(x.Id, y.Id);
            return object_id_compare_result;
        }
    }
}
