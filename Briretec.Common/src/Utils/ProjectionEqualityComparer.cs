using System;
using System.Collections.Generic;

// ReSharper disable CheckNamespace

namespace Briretec.Common.Utils
	// ReSharper restore CheckNamespace
{
	/// <summary>
	///     Creates instances of ProjectionEqualityComparer.
	///     Exists to take advantage of type inference for generic type
	///     arguments, which aren't available in constructors.
	/// </summary>
	public static class ProjectionEqualityComparer
	{
		/// <summary>
		///     Creates a new instance of ProjectionEqualityComparer.
		/// </summary>
		/// <typeparam name="TSource">
		///     Type of objects to compare
		/// </typeparam>
		/// <typeparam name="TKey">
		///     Type of key projected from the source
		/// </typeparam>
		/// <param name="projection">Projection delegate</param>
		/// <returns>
		///     An equality comparer which will compare
		///     elements by projecting each one first.
		/// </returns>
		public static ProjectionEqualityComparer<TSource, TKey> Create<TSource, TKey>(Func<TSource, TKey> projection)
		{
			return new ProjectionEqualityComparer<TSource, TKey>(projection);
		}

		/// <summary>
		///     Creates a new instance of ProjectionEqualityComparer
		///     with the first type argument specified explicitly, and the
		///     second being inferred. This is useful for the (common)
		///     situation where you want to specify the source type manually
		///     but let the C# compiler infer the type of the projection itself.
		///     This method has an extra unused parameter to allow it to be called
		///     with lambdas: the type given for TIgnored can be specified via a
		///     simple lambda of the form x => null
		/// </summary>
		/// <typeparam name="TSource">
		///     Type of objects to compare
		/// </typeparam>
		/// <typeparam name="TKey">
		///     Type of key projected from the source
		/// </typeparam>
		/// <param name="ignored">Unused value.</param>
		/// <param name="projection">Projection delegate</param>
		/// <returns>
		///     An equality comparer which will compare
		///     elements by projecting each one first.
		/// </returns>
		public static ProjectionEqualityComparer<TSource, TKey> Create<TSource, TKey>(
			TSource ignored, Func<TSource, TKey> projection)
		{
			//logically ignored is unused.
			return new ProjectionEqualityComparer<TSource, TKey>(projection);
		}
	}

	/// <summary>
	///     Creates instances of ProjectionEqualityComparer.
	/// </summary>
	/// <typeparam name="TSource">
	///     Type of objects to compare
	/// </typeparam>
	public static class ProjectionEqualityComparer<TSource>
	{
		/// <summary>
		///     Creates a new instance of ProjectionEqualityComparer.
		/// </summary>
		/// <typeparam name="TKey">
		///     Type of key projected from the source
		/// </typeparam>
		/// <param name="projection">Projection delegate</param>
		/// <returns>
		///     An equality comparer which will compare
		///     elements by projecting each one first.
		/// </returns>
		public static ProjectionEqualityComparer<TSource, TKey> Create<TKey>(Func<TSource, TKey> projection)
		{
			return new ProjectionEqualityComparer<TSource, TKey>(projection);
		}
	}

	/// <summary>
	///     Equality comparer which projects values into keys
	///     and then uses the keys' own equality comparer. This
	///     makes it easy to implement complex equality comparisons
	///     on the keys (e.g. numerical tolerance, case insensitive
	///     comparisons) without having to implement the full
	///     comparison at every time, and without having to change
	///     the original values (e.g. by forcing them to lower case.)
	/// </summary>
	/// <typeparam name="TSource">
	///     Type of objects to compare
	/// </typeparam>
	/// <typeparam name="TKey">
	///     Type of key projected from the source
	/// </typeparam>
	public class ProjectionEqualityComparer<TSource, TKey> : IEqualityComparer<TSource>
	{
		/// <summary>
		///     Creates a new ProjectionEqualityComparer using
		///     the specified projection to create keys, and using the default equality
		///     comparer for the projected type. The projection is specified
		///     as a type parameter in order to enable the compiler to perform
		///     evil type inference trickery.
		/// </summary>
		/// <param name="projection">The projection from source values to keys</param>
		/// <exception cref="ArgumentNullException"><paramref name="projection" /> is null</exception>
		public ProjectionEqualityComparer(Func<TSource, TKey> projection)
			: this(projection, null)
		{
		}

		/// <summary>
		///     Creates a new ProjectionEqualityComparer using
		///     the specified projection to create keys, and the specified
		///     comparer to compare those keys. The projection is specified
		///     as a type parameter in order to enable the compiler to perform
		///     evil type inference trickery.
		/// </summary>
		/// <param name="projection">The projection from source values to keys</param>
		/// <param name="comparer">The comparer to use for the keys. Must not be null.</param>
		/// <exception cref="ArgumentNullException"><paramref name="projection" /> is null</exception>
		public ProjectionEqualityComparer(Func<TSource, TKey> projection, IEqualityComparer<TKey> comparer)
		{
			if (projection == null)
			{
				throw new ArgumentNullException("projection");
			}
			_comparer = comparer ?? EqualityComparer<TKey>.Default;
			_projection = projection;
		}

		/// <summary>
		///     Compares two values by projecting them to keys and then
		///     using the key comparer to compare them.
		/// </summary>
		/// <param name="x">
		///     The first object of type
		///     TSource to compare
		/// </param>
		/// <param name="y">
		///     The second object of type
		///     TSource to compare
		/// </param>
		/// <returns>
		///     true if the both are null
		///     or the keys they project to are equal; false otherwise.
		/// </returns>
		public bool Equals(TSource x, TSource y)
		{
			// Null handling happens here, so the projection never receives null.
			if (x == null && y == null)
			{
				return true;
			}
			if (x == null || y == null)
			{
				return false;
			}
			return _comparer.Equals(_projection(x), _projection(y));
		}

		/// <summary>
		///     Returns the hash code of the key which the specified value
		///     projects to, according to the key comparer.
		/// </summary>
		/// <param name="obj">
		///     Value of type TSource whose
		///     projected key is to be hashed
		/// </param>
		/// <returns>A hash code for the specified value</returns>
		/// <exception cref="ArgumentNullException"><paramref name="obj" /> is null </exception>
		public int GetHashCode(TSource obj)
		{
			// Unlike Equals, a null value throws here, so sets or dictionaries holding a null
			// element fail on hashing.
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			// The projection runs on every call. It must be deterministic and agree with Equals,
			// or hashed lookups break.
			return _comparer.GetHashCode(_projection(obj));
		}

		private readonly Func<TSource, TKey> _projection;

		private readonly IEqualityComparer<TKey> _comparer;
	}
}
