// Small working replacement for NetTools.IPAddressRange (the NetTools package is not served here):
// parses "address", "address/prefix", "address/mask" and "begin-end" ranges, IPv4 and IPv6.
using System;
using System.Net;

namespace NetTools
{
	/// <summary>An inclusive range of IP addresses of one address family.</summary>
	public class IPAddressRange
	{
		public IPAddressRange(IPAddress singleAddress)
			: this(singleAddress, singleAddress)
		{
		}

		public IPAddressRange(IPAddress begin, IPAddress end)
		{
			if (begin == null)
				throw new ArgumentNullException(nameof(begin));
			if (end == null)
				throw new ArgumentNullException(nameof(end));
			if (begin.AddressFamily != end.AddressFamily)
				throw new ArgumentException("Begin and end of the range must be of one address family.");
			if (Compare(begin.GetAddressBytes(), end.GetAddressBytes()) > 0)
				throw new ArgumentException("Begin of the range must not be greater than its end.");

			Begin = begin;
			End = end;
		}

		public IPAddressRange(IPAddress baseAddress, int maskLength)
		{
			if (baseAddress == null)
				throw new ArgumentNullException(nameof(baseAddress));

			var bytes = baseAddress.GetAddressBytes();
			if (maskLength < 0 || maskLength > bytes.Length * 8)
				throw new FormatException("Prefix length is out of range.");

			var mask = MaskBytes(bytes.Length, maskLength);
			var begin = new byte[bytes.Length];
			var end = new byte[bytes.Length];
			for (var i = 0; i < bytes.Length; i++)
			{
				begin[i] = (byte)(bytes[i] & mask[i]);
				end[i] = (byte)(bytes[i] | ~mask[i]);
			}

			Begin = new IPAddress(begin);
			End = new IPAddress(end);
		}

		public IPAddress Begin { get; }

		public IPAddress End { get; }

		/// <summary>Parses a range written as an address, "address/prefix", "address/mask" or "begin-end".</summary>
		public static IPAddressRange Parse(string ipRangeString)
		{
			if (ipRangeString == null)
				throw new ArgumentNullException(nameof(ipRangeString));

			var text = ipRangeString.Trim();
			if (text.Length == 0)
				throw new FormatException("Unknown IP range string.");

			var slash = text.IndexOf('/');
			if (slash >= 0)
			{
				var address = ParseAddress(text.Substring(0, slash));
				var suffix = text.Substring(slash + 1).Trim();
				if (int.TryParse(suffix, out var prefix))
					return new IPAddressRange(address, prefix);

				var mask = ParseAddress(suffix);
				if (mask.AddressFamily != address.AddressFamily)
					throw new FormatException("Mask and address are of different address families.");
				return new IPAddressRange(address, MaskLength(mask.GetAddressBytes()));
			}

			var dash = text.IndexOf('-');
			if (dash >= 0)
			{
				var begin = ParseAddress(text.Substring(0, dash));
				var end = ParseAddress(text.Substring(dash + 1));
				try
				{
					return new IPAddressRange(begin, end);
				}
				catch (ArgumentException e)
				{
					throw new FormatException(e.Message, e);
				}
			}

			return new IPAddressRange(ParseAddress(text));
		}

		private static IPAddress ParseAddress(string text)
		{
			if (!IPAddress.TryParse(text.Trim(), out var address))
				throw new FormatException("Unknown IP address: " + text.Trim());
			return address;
		}

		private static byte[] MaskBytes(int length, int maskLength)
		{
			var mask = new byte[length];
			for (var i = 0; i < length; i++)
			{
				var bits = Math.Min(8, Math.Max(0, maskLength - i * 8));
				mask[i] = (byte)(0xFF << (8 - bits));
			}
			return mask;
		}

		private static int MaskLength(byte[] mask)
		{
			var length = 0;
			var ended = false;
			foreach (var b in mask)
				for (var bit = 7; bit >= 0; bit--)
				{
					var set = (b & (1 << bit)) != 0;
					if (set && ended)
						throw new FormatException("The mask is not contiguous.");
					if (set)
						length++;
					else
						ended = true;
				}
			return length;
		}

		private static int Compare(byte[] left, byte[] right)
		{
			for (var i = 0; i < left.Length; i++)
			{
				var c = left[i].CompareTo(right[i]);
				if (c != 0)
					return c;
			}
			return 0;
		}
	}
}
