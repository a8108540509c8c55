using System;
using System.Collections.Generic;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Data of a manager read from JSON in the older format: once read, it holds every object
    /// deserialized with it, for the manager to be filled from.
    /// </summary>
    public class MonJsonData
    {
        private object[] _allObjects = Array.Empty<object>();

        /// <summary>
        /// The objects deserialized together with this data, in the order they were completed.
        /// </summary>
        public IReadOnlyList<object> AllObjects => _allObjects;

        /// <summary>
        /// Whether deserialization of this data has completed.
        /// </summary>
        public bool IsJsoned { get; private set; }

        public void SetAllObjects(object[] allObjects)
        {
            _allObjects = allObjects ?? throw new ArgumentNullException(nameof(allObjects));
        }

        public void Jsoned()
        {
            IsJsoned = true;
        }
    }
}
