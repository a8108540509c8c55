using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Devices.Runtime;

// MonRuntimeFactory.Initialize takes the runtimes of the devices (Modbus, S7, SNMP, IEC 104, OPC UA
// client) from this resolver.
[assembly: MonRuntimeInstanceResolver(InstanceResolverType = typeof(MonRuntimeDeviceInstanceResolver))]
