/*
 * Maps each runtime type to a delegate that builds that runtime object from its tracking object.
 * Initialize fills the map from resolver types named by an assembly attribute. AddMapping adds
 * single entries. CreateInstance picks the delegate by the requested runtime type and calls it
 * with the creator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Briretec.Common.Utils;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Runtime
{
    internal static class MonRuntimeFactory
    {
        private static readonly Dictionary<Type, Func<IMonTrackingObject, IMonRuntimeObject>> _runtimes = new Dictionary<Type, Func<IMonTrackingObject, IMonRuntimeObject>>();

        public static void Initialize()
        {
            // Scans only loaded assemblies whose name contains "Briretec" and which pass the
            // signature check; assemblies loaded later are not scanned.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.GetName().Name.Contains("Briretec") &&
                                                                                BriretecUtils.IsBriretecSignedAssembly(x)).ToArray();
            foreach (var assembly in assemblies)
            {
                // Only the first resolver attribute of an assembly is used.
                // Activator.CreateInstance needs a public parameterless constructor on the
                // resolver type.
                var instanceResolver = (MonRuntimeInstanceResolverAttribute)assembly.GetCustomAttributes(typeof(MonRuntimeInstanceResolverAttribute), false).FirstOrDefault();
                if (instanceResolver == null) continue;
                //find mapping
                var importer = (IMonRuntimeInstanceResolver)Activator.CreateInstance(instanceResolver.InstanceResolverType);
                foreach (var pair in importer.Runtimes)
                {
                    // With safetyAdd set, the first mapping registered for a type wins, and later
                    // duplicates from other assemblies are skipped.
                    AddMapping(pair.Key, pair.Value, true);
                }
            }
        }
        
        public static void AddMapping(Type runtimeType, Func<IMonTrackingObject, IMonRuntimeObject> getInstance, bool safetyAdd = false)
        {
            if (runtimeType == null) throw new ArgumentNullException(nameof(runtimeType));
            if (getInstance == null) throw new ArgumentNullException(nameof(getInstance));
            // Without safetyAdd, a duplicate type makes Dictionary.Add throw ArgumentException.
            if (safetyAdd && _runtimes.ContainsKey(runtimeType)) return;
            _runtimes.Add(runtimeType, getInstance);
        }
        
        public static TRuntime CreateInstance<TRuntime, TCreator>(TCreator creator)
            where TRuntime : IMonRuntimeObject
            where TCreator : IMonTrackingObject, IMonTrackingHelper
        {
            // An unregistered TRuntime throws KeyNotFoundException. A delegate that returns some
            // other type fails the cast with InvalidCastException.
            return (TRuntime)_runtimes[typeof(TRuntime)].Invoke(creator);
        }
    }
}
