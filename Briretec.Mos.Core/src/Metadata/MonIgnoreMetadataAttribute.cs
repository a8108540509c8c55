/*
 * Two marker attributes without members; the sealed one derives from the other, so lookups for the
 * base type also find it.
 */
using System;

namespace Briretec.Mos.Core.Metadata
{
    public class MonIgnoreMetadataAttribute : Attribute
    {
    }

    public sealed class MonIgnoreMetadataTemporaryAttribute : MonIgnoreMetadataAttribute
    {
    }
}
