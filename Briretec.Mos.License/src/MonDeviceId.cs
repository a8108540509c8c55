using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Briretec.Mos.License
{
   /// <summary>
   /// The id of a device (a computer) that a license is bound to: a hash of its hardware, written
   /// as 32 hexadecimal digits in groups of four, e.g. "3D12-19C7-C4C5-404A-AA1F-6D2A-4868-ADFD".
   /// </summary>
   public sealed class MonDeviceId : IEquatable<MonDeviceId>
   {
      private const int HashDigits = 32;
      private const int GroupLength = 4;

      /// <summary>
      /// Initializes a new instance of the <see cref="MonDeviceId"/> class.
      /// </summary>
      /// <param name="hash">
      /// The hash, with or without the dashes, in any case; it is kept in upper case with dashes.
      /// </param>
      public MonDeviceId(string hash)
      {
         string digits = hash?.Trim().Replace("-", string.Empty);
         if (digits == null || digits.Length != HashDigits || !digits.All(Uri.IsHexDigit))
         {
            throw new ArgumentException(Properties.Resources.Error_MonDeviceId_UnableToParseDeviceId, nameof(hash));
         }

         StringBuilder stb = new StringBuilder();
         for (int i = 0; i < HashDigits; i += GroupLength)
         {
            if (i > 0)
            {
               stb.Append('-');
            }
            stb.Append(digits.Substring(i, GroupLength).ToUpper(CultureInfo.InvariantCulture));
         }
         Hash = stb.ToString();
      }

      /// <summary>
      /// Gets the hash that identifies the device.
      /// </summary>
      public string Hash { get; private set; }

      public bool Equals(MonDeviceId other)
      {
         if ((object)other == null)
         {
            return false;
         }

         return String.Equals(this.Hash, other.Hash, StringComparison.Ordinal);
      }

      public override bool Equals(object obj)
      {
         return Equals(obj as MonDeviceId);
      }

      public override int GetHashCode()
      {
         return this.Hash.GetHashCode();
      }

      public override string ToString()
      {
         return Hash;
      }

      public static bool operator ==(MonDeviceId a, MonDeviceId b)
      {
         if ((object)a == null || (object)b == null)
         {
            return Object.Equals(a, b);
         }

         return a.Equals(b);
      }

      public static bool operator !=(MonDeviceId a, MonDeviceId b)
      {
         return !(a == b);
      }
   }
}
