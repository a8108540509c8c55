using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Texts that the write services log about failed writes.
    /// </summary>
    public static class MonWriteServiceUtils
    {
        /// <summary>
        /// Describes a failed write of one block: what was written (the hint of the block), the bad
        /// result of each value, then the message and the error when given.
        /// </summary>
        public static string GetBadResultMessage([NotNull] IMonWriteBlock block, [CanBeNull] string message, [CanBeNull] Exception exception)
        {
            if (block == null)
            {
                throw new ArgumentNullException(nameof(block));
            }

            var text = new StringBuilder("Writing failed: ");
            text.Append(block.GetHint());

            if (block is MonWriteBlock writeBlock)
            {
                var bad = Enumerable.Range(0, block.Values.Count)
                    .Select(i => writeBlock.GetResult(i))
                    .Where(s => s != null && s.IsBad())
                    .Select(s => s.ToString())
                    .Distinct()
                    .ToArray();
                if (bad.Length > 0)
                {
                    text.Append(" (").Append(string.Join(", ", bad)).Append(')');
                }
            }

            AppendDetails(text, message, exception);
            return text.ToString();
        }

        /// <summary>
        /// Describes a failed write of several blocks.
        /// </summary>
        public static string GetBadResultMessage([NotNull] IEnumerable<IMonWriteBlock> blocks, [CanBeNull] string message, [CanBeNull] Exception exception)
        {
            if (blocks == null)
            {
                throw new ArgumentNullException(nameof(blocks));
            }

            var text = new StringBuilder("Writing failed: ");
            text.Append(string.Join("; ", blocks.Where(x => x != null).Select(x => x.GetHint())));
            AppendDetails(text, message, exception);
            return text.ToString();
        }

        private static void AppendDetails(StringBuilder text, string message, Exception exception)
        {
            if (!string.IsNullOrEmpty(message))
            {
                text.Append(". ").Append(message);
            }

            if (exception != null)
            {
                text.Append(". ").Append(exception.Message);
            }
        }
    }
}
