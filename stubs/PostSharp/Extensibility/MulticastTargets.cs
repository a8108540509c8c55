// Stand-in for PostSharp (not served by any registry here): declares only the types and members
// the project names, so its files compile. Nothing is woven; aspects run only where code calls them.

using System;

namespace PostSharp.Extensibility
{
	/// <summary>Kinds of elements a multicast attribute applies to.</summary>
	[Flags]
	public enum MulticastTargets
	{
		Default = 0,
		Class = 1,
		Struct = 2,
		Enum = 4,
		Delegate = 8,
		Interface = 16,
		AnyType = Class | Struct | Enum | Delegate | Interface,
		Field = 32,
		Method = 64,
		InstanceConstructor = 128,
		StaticConstructor = 256,
		Property = 512,
		Event = 1024,
		AnyMember = Field | Method | InstanceConstructor | StaticConstructor | Property | Event,
		Assembly = 2048,
		Parameter = 4096,
		ReturnValue = 8192,
		All = AnyType | AnyMember | Assembly | Parameter | ReturnValue
	}
}
