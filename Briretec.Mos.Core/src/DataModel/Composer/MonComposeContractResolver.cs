/*
 * Binds each tracking object that Newtonsoft.Json deserializes to one context and indexes it by
 * stamp. BeginResolve must come first: it stores the context and an empty dictionary, and
 * disposing the object it returns clears both again. While they are set, contracts for tracking
 * types drop the ID property of stamp-ID objects and build the object through its stamp-taking
 * constructor where one exists. They also register a callback that gives each finished object the
 * context and adds it to the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;

using Newtonsoft.Json.Serialization;

namespace Briretec.Mos.Core.DataModel.Composer
{
    public class MonComposeContractResolver : DefaultContractResolver
    {
        #region IDisposable Members

        /// <summary>
        /// Returned by BeginResolve. Its Dispose nulls the owner's context and reference
        /// dictionary, so a type first resolved after that fails the checks in CreateObjectContract
        /// until BeginResolve is called again.
        /// </summary>
        private class MonComposeContractResolverFinalizer : IDisposable
        {
            private readonly MonComposeContractResolver _owner;

            public MonComposeContractResolverFinalizer(MonComposeContractResolver owner)
            {
                _owner = owner;
            }
            public void Dispose()
            {
                _owner._references = null;
                _owner._context = null;
            }
        }
        #endregion

        private IMonContext _context;
        private IDictionary<MonObjectStamp, IMonTrackingObject> _references;

        /// <summary>
        /// Runs after each tracking object is populated and reads _context and _references at call
        /// time. DefaultContractResolver caches contracts per resolver, so a callback registered in
        /// one scope also serves later scopes. A second object whose stamp is already in the
        /// dictionary makes Add throw.
        /// </summary>
        private void DeserializationCallback(object obj, StreamingContext context)
        {
            if (obj is IMonTrackingObjectInternal trackingObject)
            {
                trackingObject.SetContext(_context);
                _references.Add(trackingObject.Stamp, trackingObject);
            }
        }

        protected override JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            var result = base.CreateProperty(member, memberSerialization);

            // A member the base resolver ignores is switched back on only when it is named slot,
            // and then it is written and read only while the context is a server context. The
            // lambdas test _context on every use, so a cached property follows the current scope.
            if (result.Ignored && result.PropertyName == "slot")
            {
                result.Ignored = false;
                result.ShouldSerialize = _ => _context is IMonServerContext;
                result.ShouldDeserialize = _ => _context is IMonServerContext;
            }

            return result;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            // These checks run only when a type's contract is first built, because the base
            // resolver caches contracts. A new type resolved outside a BeginResolve scope throws
            // SomethingWentWrongException.
            if (_references == null) throw new SomethingWentWrongException("Setup reference dictionary before using");
            if (_context == null) throw new SomethingWentWrongException("Specify context before using");

            var result = base.CreateObjectContract(objectType);
            if (typeof(IMonTrackingObject).IsAssignableFrom(objectType))
            {
                if (MonReflectionUtils.IsSubclassOfRawGeneric(typeof(MonStampIdObject<,,>), objectType))
                {
                    // First requires the contract to have an ID property; a stamp-ID type without
                    // one throws InvalidOperationException here.
                    var prop = result.Properties.First(x => x.PropertyName == "ID");
                    result.Properties.Remove(prop);
                }
                // An object is read through its constructor that takes the stored stamp (the one
                // MonInstanceAspect leaves uninitialized), where none is marked JsonConstructor.
                var constructor = result.OverrideCreator != null ? null : objectType
                    .GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .SingleOrDefault(c => c.GetParameters().Any(p => p.ParameterType == typeof(MonObjectStamp)));
                // SingleOrDefault throws if more than one constructor takes a MonObjectStamp. With
                // none, the base resolver's creator is kept.
                if (constructor != null)
                {
                    result.OverrideCreator = args => constructor.Invoke(args);
                    // The creator parameters are rebuilt from the chosen constructor and matched
                    // against the contract's properties. OverrideCreator therefore receives its
                    // arguments in that constructor's parameter order.
                    result.CreatorParameters.Clear();
                    foreach (var parameter in CreateConstructorParameters(constructor, result.Properties))
                        result.CreatorParameters.Add(parameter);
                }
                result.OnDeserializedCallbacks.Add(DeserializationCallback);
            }

            return result;
        }

        public IDisposable BeginResolve(IMonContext context, Dictionary<MonObjectStamp, IMonTrackingObject> references)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            if (references == null) throw new ArgumentNullException(nameof(references));
            // The dictionary must start empty because DeserializationCallback fills it with Add,
            // and its contents become the stamp index of this one pass.
            if (references.Count > 0) throw new ArgumentException("Should not contain any items", nameof(references));

            _context = context;
            _references = references;

            return new MonComposeContractResolverFinalizer(this);
        }
    }
}
