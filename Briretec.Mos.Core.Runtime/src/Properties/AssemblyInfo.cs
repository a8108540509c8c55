using Briretec.Mos.Core.Runtime;

// MonRuntimeFactory.Initialize takes the runtimes of the OPC UA manager, expressions, modules and
// aliases from this resolver.
[assembly: MonRuntimeInstanceResolver(InstanceResolverType = typeof(MeldeNorRuntimeInstanceResolver))]
