using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Stores.Runtime;

// MonRuntimeFactory.Initialize finds the runtimes of this part's stores and connectors through this resolver.
[assembly: MonRuntimeInstanceResolver(InstanceResolverType = typeof(MonRuntimeStoresInstanceResolver))]
