/*
 * Wraps a single diff-match-patch Patch as a settable property.
 */
using DiffMatchPatch;

namespace Briretec.Mos.Core.Scripts
{
    public class MonCodePatch
    {
        public Patch Patch { get; set; }
    }
}
