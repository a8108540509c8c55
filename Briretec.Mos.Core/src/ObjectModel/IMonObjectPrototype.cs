using System;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A prototype of an object
    /// </summary>
    public interface IMonObjectPrototype : ICloneable
    {
        /// <summary>
        /// Used as the JSON property name of ChildPrototypes. Changing it renames the serialized
        /// field, so existing JSON would no longer map onto it.
        /// </summary>
        public const string CHILD_PROTOTYPES_ALIAS = "ChPt";

        /// <summary>
        /// Gets the identifier of the original object
        /// </summary>
        MonIdBase GetOriginalId();

        /// <summary>
        /// The prototypes of child objects
        /// </summary>
        [JsonProperty(CHILD_PROTOTYPES_ALIAS)]
        IMonObjectPrototype[] ChildPrototypes { get; }
    }
}
