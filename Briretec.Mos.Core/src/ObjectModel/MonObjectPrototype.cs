/*
 * Captures an object's id and, in deep mode, prototypes of its children, then rebuilds the tree on
 * demand. Recreate, reached through the internal interface, checks the owner and id and lets the
 * subclass build the object with CreateObject. FillObjectTree then copies the subclass state with
 * Fill and recreates each child prototype under the new object. The whole fill runs inside a
 * validation scope opened from the object's meta info. Clone deep-copies a prototype by a JSON
 * round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    [MonObjectMetadata(typeof(MonObjectMetadata), "ObjectPrototypeGeneric3Properties")]
    public abstract class MonObjectPrototype<TOwner, TObject, TID> : IMonObjectPrototypeInternal, IMonValidationMetaProvider where TOwner : IMonTrackingObject, IMonContextDependent where TObject : IMonTrackingObject, IMonUniqueObject<TID> where TID : MonIdBase {
        /// <summary>
        /// Matches the JSON property name given to OriginalId.
        /// </summary>
        public const string ORIGINAL_ID_ALIAS = "OID";
        private readonly bool _ignoreValidation;
        protected abstract TObject CreateObject(TOwner owner, TID newId, MonInstanceOptions options);

        protected MonObjectPrototype([NotNull] TObject original, [CanBeNull] MonPrototypeSettings settings) {
            if (original == null)
                throw new ArgumentNullException("original");
            // Null settings are treated as a deep prototype.
            if (settings == null)
                settings = MonPrototypeSettings.Deep;
            this.OriginalId = original.ID;
            this._ignoreValidation = settings.IgnoreValidation;
            // Only deep mode walks the children. When the original has no children,
            // ChildPrototypes becomes null rather than an empty array, and FillObjectTree skips
            // children in both cases.
            if ((settings.Mode == MonPrototypeMode.Deep)) {
                this.ChildPrototypes = original.GetChildItems().Select(child => child.GetPrototype(settings)).ToArray();
                if (this.ChildPrototypes.Any())
                    return;
            }
            this.ChildPrototypes = null;
        }

        /// <summary>
        /// childPrototypes is stored exactly as given, so null and empty arrays are both kept.
        /// </summary>
        protected MonObjectPrototype(TID originalId, IMonObjectPrototype[] childPrototypes, [CanBeNull] MonPrototypeSettings settings) {
            if (settings == null)
                settings = MonPrototypeSettings.Deep;
            this.OriginalId = originalId;
            this.ChildPrototypes = childPrototypes;
            this._ignoreValidation = settings.IgnoreValidation;
        }

        IMonTrackingObject IMonObjectPrototypeInternal.Recreate([NotNull] IMonTrackingObject owner, [NotNull] MonIdBase newId, MonInstanceOptions options) {
            // The casts throw InvalidCastException when the owner or id is not of this prototype's
            // generic types. A null passes the cast, and RecreateObjectTree then rejects it.
            return this.RecreateObjectTree((TOwner)owner, (TID)newId, options);
        }

        void IMonObjectPrototypeInternal.FillObject(IMonTrackingObject subject, MonInstanceOptions options) {
            this.FillObjectTree((TObject)subject, options);
        }

        public MonIdBase GetOriginalId() { return this.OriginalId; }

        protected virtual void Fill(TObject newObject) {}

        private void FillObjectTree(TObject instance, MonInstanceOptions options) {
            var validationMode = options.ValidationMode;

            // The ?. guards only against a null instance. The explicit cast throws if the instance
            // has no meta info. When no scope is created, the final validation is skipped.
            using (var validationScope = ((IMonProvideObjectMetaInfo)instance)?.MetaInfo.BeginValidation(validationMode)) {
                this.Fill(instance);

                var childPrototypes = this.ChildPrototypes;
                if (childPrototypes != null) {
                    // Children get a cloned options object, so raising DepthFromOrigin leaves the
                    // caller's options unchanged. For example, a root filled at depth d recreates
                    // its children at d+1 and its grandchildren at d+2.
                    MonInstanceOptions childOptions = options.Clone();
                    childOptions.DepthFromOrigin++;
                    foreach (var prototype in childPrototypes) {
                        // Each child is recreated with the id it had in the original. Only the
                        // root receives the new id.
                        MonIdBase childId = prototype.GetOriginalId();
                        ((IMonObjectPrototypeInternal)prototype).Recreate(instance, childId, childOptions);
                    }
                }

                // Validation runs only after the object and all of its children are in place.
                validationScope?.Validate();
            }
        }

        private TObject RecreateObjectTree(TOwner owner, TID newId, MonInstanceOptions options) {
            if ((owner == null))
                throw new ArgumentNullException("owner");
            if (newId == null)
                throw new ArgumentNullException("newId");
            TObject obj = this.CreateObject(owner, newId, options);
            this.FillObjectTree(obj, options);
            return obj;
        }

        public IMonObjectPrototype[] ChildPrototypes { get; private set; }

        [JsonProperty("OID")]
        [JsonConverter(typeof(MonIdJsonConverter))]
        public TID OriginalId { get; private set; }

        public object Clone() {
            // Makes a deep copy by serializing and then deserializing with the project's default
            // JSON settings, built once for each direction.
            return JsonConvert.DeserializeObject(JsonConvert.SerializeObject(this, MonJsonUtils.CreateDefaultSettings()), MonJsonUtils.CreateDefaultSettings());
        }

        public bool ValidationInProgress { get; set; }

        /// <summary>
        /// Returns Immediately unless the construction settings asked for validation to be ignored.
        /// </summary>
        public MonValidationMode ValidationMode {
            get {
                if (!this._ignoreValidation)
                    return MonValidationMode.Immediately;
                return MonValidationMode.Ignored;
            }
        }

        public IList<MonDeferValidationTuple> DeferValidators => throw new NotSupportedException();
    }
}
