/*
 * Resolves Json.NET reference strings back into tracking objects by decoding each one as a Base64
 * object stamp and looking it up in a dictionary shared with the caller. It supports reading only:
 * every method that would record or produce references throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json.Serialization;

namespace Briretec.Mos.Core.DataModel.Composer
{
    public class MonComposeReferenceResolver : IReferenceResolver
    {
        private readonly Dictionary<MonObjectStamp, IMonTrackingObject> _references;

        /// <summary>
        /// The dictionary must be empty on entry and is kept by reference rather than copied, so
        /// whoever owns it must fill it with stamp-to-object entries before any reference is
        /// resolved.
        /// </summary>
        public MonComposeReferenceResolver([NotNull] Dictionary<MonObjectStamp, IMonTrackingObject> references)
        {
            if (references == null)
            {
                throw new ArgumentNullException(nameof(references));
            }

            if (references.Count > 0)
            {
                throw new ArgumentException(@"Should not contain any items", nameof(references));
            }

            _references = references;
        }

        public object ResolveReference(object context, string reference)
        {
            // The reference text is the Base64 stamp form that MonDecomposeConverter writes with
            // ToBase64.
            var stamp = MonObjectStamp.FromBase64(reference);
            if (!_references.TryGetValue(stamp, out var trackingObject))
            {
                // An unknown stamp is an error rather than a null result.
                throw new SomethingWentWrongException($"Unable to resolve reference for {reference}");
            }

            return trackingObject;
        }

        public string GetReference(object context, object value)
        {
            throw new NotSupportedException();
        }

        public bool IsReferenced(object context, object value)
        {
            throw new NotSupportedException();
        }

        public void AddReference(object context, string reference, object value)
        {
            throw new NotSupportedException();
        }
    }
}
