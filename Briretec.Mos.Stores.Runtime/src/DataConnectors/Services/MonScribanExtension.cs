using Scriban.Runtime;
using System;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  public static class MonScribanExtension
  {
    /// <summary>
    /// Convert function for the Scriban side to a standard .NET function.
    /// </summary>
    public static T[] ToDotNetArray<T>(this ScriptArray input, Func<object, T> convert = null)
    {
      // A null input gives null rather than an empty array, so callers have to check for null.
      if (input == null) return null;

      var result = new T[input.Count];

      for (var i = 0; i < result.Length; i++)
      {
        // With no converter each element is cast directly, so an element of the wrong type throws
        // InvalidCastException.
        result[i] = convert != null ? convert(input[i]) : (T)input[i];
      }

      return result;
    }

    /// <summary>
    /// Convert function for .NET side to a standard Scriban function.
    /// </summary>
    public static ScriptArray ToScribanArray<T>(this T[] input, Func<T, object> convert = null)
    {
      if (input == null) return null;

      var result = new ScriptArray(input.Length);

      foreach (var columnInfo in input)
      {
        // With no converter the element is stored as it is, boxed when T is a value type.
        var value = convert != null ? convert(columnInfo) : columnInfo;
        result.Add(value);
      }

      return result;
    }
  }
}
