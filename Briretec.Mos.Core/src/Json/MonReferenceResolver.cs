/*
 * Maps objects to numeric reference IDs for Json.NET, matching objects by reference rather than by
 * Equals. IDs issued by GetReference start at 1 and go up by one for each new object. Incoming IDs
 * are parsed as unsigned integers.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Briretec.Mos.Core.Json
{
    public class MonReferenceResolver : IReferenceResolver
    {
        #region Variables

        private ulong _referenceCount;
        private readonly Dictionary<object, ulong> _references = new Dictionary<object, ulong>(ReferenceEqualityComparer.Instance);

        #endregion

        #region Implementation of IReferenceResolver

        public void AddReference(object context, string reference, object value)
        {
            // Throws if the same object is added twice, or if the reference is not an unsigned
            // integer.
            _references.Add(value, ulong.Parse(reference));
        }

        public object ResolveReference(object context, string reference)
        {
            // Scans every entry in turn and returns null when no object has that ID.
            return _references.FirstOrDefault(x => x.Value == ulong.Parse(reference)).Key;
        }

        public string GetReference(object context, object value)
        {

            if (_references.TryGetValue(value, out var referenceId))
            {
                return referenceId.ToString(CultureInfo.InvariantCulture);
            }

            _referenceCount++;
            referenceId = _referenceCount;
            _references.Add(value, referenceId);
            return referenceId.ToString(CultureInfo.InvariantCulture);

        }

        public bool IsReferenced(object context, object value)
        {
            return _references.ContainsKey(value);
        }

        #endregion
    }
}
