using System.Collections.Generic;

namespace Briretec.Mos.Core.Scripts
{
	static class CompatibilityExtensions
	{
		// JavaScript splice function
		public static List<T> Splice<T> (this List<T> input, int start, int count, params T[] objects)
		{
			// Works like JavaScript splice. For example, [a,b,c,d].Splice(1, 2, x) leaves [a,x,d]
			// and returns [b,c]. A range outside the list throws.
			var deletedRange = input.GetRange (start, count);
			input.RemoveRange (start, count);
			input.InsertRange (start, objects);
			return deletedRange;
		}

		// Java substring function
		public static string JavaSubstring(this string s, int begin, int end)
		{
			// The end index is exclusive, as in Java: "hello".JavaSubstring(1, 3) gives "el". An
			// end below begin throws.
			return s.Substring(begin, end - begin);
		}
	}

	/// <summary>
	/// Class representing one diff operation.
	/// </summary>
    public class Diff
    {
		/// <summary>
		/// One of: INSERT, DELETE or EQUAL.
		/// </summary>
		public Operation operation;
		/// <summary>
		/// The text associated with this diff operation.
    	/// </summary>
    	public string text;

		/// <summary>
		/// Constructor.  Initializes the diff with the provided values.
		/// </summary>
		/// <param name="operation">One of INSERT, DELETE or EQUAL.</param>
		/// <param name="text">The text being applied.</param>
		public Diff(Operation operation, string text) {
			// Construct a diff with the specified operation and text.
			this.operation = operation;
			this.text = text;
		}


		/// <summary>
		/// Display a human-readable version of this Diff.
   		/// </summary>
    	/// <returns>text version.</returns>
    	public override string ToString() {
			// Newlines are shown as pilcrows so the output stays on one line.
			string prettyText = this.text.Replace('\n', '¶');
			return "Diff(" + this.operation + ",\"" + prettyText + "\")";
		}

		/// <summary>
		/// Is this Diff equivalent to another Diff?
     	/// </summary>
		/// <param name="obj">Another Diff to compare against.</param>
		/// <returns>true or false.</returns>
		public override bool Equals(object obj)
		{
			// If parameter is null return false.
			if (obj == null) {
				return false;
			}

			// If parameter cannot be cast to Diff return false.
			Diff p = obj as Diff;
			if ((object) p == null) {
				return false;
			}

			// Return true if the fields match:
			return (p.operation == this.operation) && (p.text == this.text);
		}

		public bool Equals(Diff obj)
		{
			// If parameter is null return false.
			if (obj == null) {
				return false;
			}

			// Return true if the fields match:
			return (obj.operation == this.operation) && (obj.text == this.text);
		}

		#pragma warning disable
		/// <summary>
		/// Compute a hash code for an object of this type.
    	/// </summary>
    	/// <returns>hash code.</returns>
    	public override int GetHashCode() {
			// Combines the same two fields that Equals compares, so equal diffs hash alike. A null
			// text throws here.
			return text.GetHashCode() ^ operation.GetHashCode();
		}
	}
}
