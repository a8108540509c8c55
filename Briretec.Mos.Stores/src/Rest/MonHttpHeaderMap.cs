/*
 * Maps HTTP header names to values and converts between the map and multi-line "Name: value" text.
 * Parse trims each line's name and value and keeps the last value for a repeated name.
 * GetDisplayText writes one "Name: value" line per entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Annotations;

#pragma warning disable 1591

namespace Briretec.Mos.Stores.Rest {
	public sealed class MonHttpHeaderMap : Dictionary<string, string> {
		/// <exclude />
		public const string HTTP_HEADER_SEPARATOR = ":";

		public MonHttpHeaderMap() { }

		/// <summary>
		/// A null map gives an empty copy instead of an exception.
		/// </summary>
		public MonHttpHeaderMap([CanBeNull]MonHttpHeaderMap map) : base(map ?? new MonHttpHeaderMap()) { }

		public static MonHttpHeaderMap Parse(string input) {
			if (string.IsNullOrWhiteSpace(input)) {
				return new MonHttpHeaderMap();
			}

			MonHttpHeaderMap ret = new MonHttpHeaderMap();
			string[] lines = MonStringUtils.SplitToLines(new StringBuilder(input), StringSplitOptions.RemoveEmptyEntries);

			foreach (string line in lines) {
				if (string.IsNullOrWhiteSpace(line)) {
					continue;
				}

				// A limit of 2 keeps colons inside the value: "Host: a:8080" gives key "Host" and
				// value "a:8080". A line without a colon gives an empty value.
				string[] split = line.Split(HTTP_HEADER_SEPARATOR, 2, StringSplitOptions.None);
				string key = split[0].Trim();
				string value = split.Length > 1 ? split[1].Trim() : string.Empty;

				// Names are compared case-sensitively by the default comparer, so "Accept" and
				// "accept" stay separate entries.
				if (!ret.ContainsKey(key)) {
					ret.Add(key, value);
				}
				else {
					ret[key] = value;
				}
			}

			return ret;
		}

		public static string GetDisplayText(MonHttpHeaderMap headers) {
			if (headers == null) {
				return string.Empty;
			}

			StringBuilder sb = new StringBuilder();
			bool first = true;

			foreach (KeyValuePair<string, string> entry in headers) {
				// Adding the line break before every entry except the first leaves no trailing
				// newline.
				if (!first) {
					sb.AppendLine();
				}

				sb.Append(entry.Key + HTTP_HEADER_SEPARATOR + " " + entry.Value);
				first = false;
			}

			return sb.ToString();
		}
	}
}
