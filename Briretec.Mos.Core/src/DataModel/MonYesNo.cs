/*
 * Yes/no choice numbered from 1, so a zero value matches neither.
 */
namespace Briretec.Mos.Core.DataModel
{
    public enum MonYesNo
    {
        Yes = 1,
        No = 2,
    }
}
