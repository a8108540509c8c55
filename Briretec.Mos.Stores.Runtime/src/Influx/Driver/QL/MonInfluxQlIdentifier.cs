/*
 * Wraps a non-blank identifier in double quotes for InfluxQL after escaping it; null, empty or
 * whitespace-only input throws ArgumentException, so EscapedIdentifier is always set on a
 * constructed object.
 */
using System;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver.QL
{
    public sealed class MonInfluxQlIdentifier
    {
        public const string FORMAT = "\"{0}\"";
        public string EscapedIdentifier { get; private set; }

        public MonInfluxQlIdentifier(string rawIdentifier)
        {
            if (string.IsNullOrWhiteSpace(rawIdentifier))
            {
                throw new ArgumentException(nameof(rawIdentifier));
            }

            EscapedIdentifier = String.Format(FORMAT, MonInfluxUtils.EscapeChars(rawIdentifier, false, false, true, false, false, false));
        }
    }
}
