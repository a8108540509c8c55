/*
 * Describes an object in the tracked tree that reports property changes, walks to its parent and
 * children, and identifies itself by id and stamp. Because it inherits IMonHierarchicalNode twice,
 * it has two ChildItemsChanged events, and a caller chooses one by casting to the matching
 * IMonHierarchicalNode type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// An object whose changes are tracked
    /// </summary>
    public interface IMonTrackingObject : INotifyPropertyChanged, IMonHierarchicalNode<IMonTrackingObject>,
        IMonHierarchicalNode<IMonPropertyReferenceInfo>, IMonSlotIndexHolder
    {
        IMonTrackingObject GetParent();

        bool IsRoot();

        IMonTrackingObject FindChild(MonObjectStamp stamp);

        /// <summary>
        /// Marked not null, so an object with no children returns an empty sequence.
        /// </summary>
        [NotNull]
        IEnumerable<IMonTrackingObject> GetChildItems();

        MonIdBase GetId();

        IMonObjectPrototype GetPrototype(MonPrototypeSettings settings);

        MonObjectStamp Stamp { get; }

        [JsonIgnore]
        MonObjectType ObjectType { get; }

        [JsonIgnore]
        bool IsStatic { get; }

        [JsonIgnore]
        bool HasRuntimeObject { get; }

        [JsonIgnore]
        MonPrototypeMode RuntimePrototyping { get; }
    }
}
