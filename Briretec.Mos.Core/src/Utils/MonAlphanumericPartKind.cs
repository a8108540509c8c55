/*
 * Marks a part of an alphanumeric value as text or as a number.
 */
namespace Briretec.Mos.Core.Utils
{
    public enum MonAlphanumericPartKind
    {
        String,

        Number
    }
}
