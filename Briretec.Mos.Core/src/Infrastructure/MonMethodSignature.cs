/*
 * Identifies a method by a string made of its name, its generic arity and the short names of its
 * parameter types, so the method can be serialized as JSON and found again by reflection. Equality
 * and hashing use only that string. TryGetMethod regenerates the string for each instance method
 * up the type hierarchy until one matches.
 */
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace Briretec.Mos.Core.Infrastructure
{
	public class MonMethodSignature : IEquatable<MonMethodSignature>
	{
		/// <summary>
		/// Json.NET builds instances through this private constructor from the serialized AsString
		/// value; a null value throws ArgumentNullException.
		/// </summary>
		[JsonConstructor]
		private MonMethodSignature(string asString)
		{
			if (asString == null)
				throw new ArgumentNullException(nameof(asString));

			AsString = asString;
		}

		public bool Equals(MonMethodSignature other)
		{

			if (other is null)
				return false;

			return AsString == other.AsString;
		}

		public override bool Equals(object obj)
		{
			if (!(obj is MonMethodSignature member))
				return false;

			return Equals(member);
		}

		public override int GetHashCode()
		{
			return AsString.GetHashCode();
		}

		public static bool operator ==(MonMethodSignature a, MonMethodSignature b)
		{
			if (a is null || b is null)
				return object.Equals(a, b);

			return a.Equals(b);
		}

		public static bool operator !=(MonMethodSignature a, MonMethodSignature b)
		{
			if (a is null || b is null)
				return !object.Equals(a, b);

			return !(a.Equals(b));
		}

		public static MonMethodSignature Generate(MethodBase method)
		{
			if (method == null)
				throw new ArgumentNullException(nameof(method));

			var signature = method.Name;

			//generic arguments
			{
				// Only the number of generic arguments is written, not their names: one argument
				// gives "<>", two give "<,>".
				var genericCount = method.GetGenericArguments().Length;
				for (int i = 0; i < genericCount; i++)
				{
					if (i == 0)
						signature += "<";

					if (i > 0)
						signature += ",";

					if (i == genericCount - 1)
						signature += ">";
				}
			}

			signature += "(";

			//params
			{
				var paramCount = method.GetParameters().Length;
				for (int i = 0; i < paramCount; i++)
				{
					var param = method.GetParameters()[i];

					if (i > 0)
						signature += ",";

					// Type.Name drops the namespace and the generic arguments. For example,
					// Foo<T>(T a, List<int> b) becomes "Foo<>(T,List`1)", and overloads whose
					// parameter types share short names get equal strings.
					signature += param.ParameterType.Name;
				}
			}

			signature += ")";

			return new MonMethodSignature(signature);
		}

		public override string ToString()
		{
			return AsString;
		}

		public static bool TryGetMethod(Type objectType, MonMethodSignature methodId, out MethodInfo method)
		{
			// The search starts at the most derived type, so a match declared there is returned
			// before a base method with the same string. Static methods are never searched.
			for (var type = objectType; type != null; type = type.BaseType)
			{
				foreach (var methodInfo in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (methodId == Generate(methodInfo))
					{
						method = methodInfo;
						return true;
					}
				}
			}

			method = null;
			return false;
		}

		public string AsString { get; private set; }
	}
}
