/*
 * Timestamp units numbered from 1, with EnumMember names ms, s, us and ns; Second is an alias of
 * S.
 */
using System.Runtime.Serialization;

namespace Briretec.Mos.Core.Utils
{
    public enum MonTimestampUnit
    {
        [EnumMember(Value = "ms")]
        Ms = 1,

        [EnumMember(Value = "s")]
        S,

        [EnumMember(Value = "us")]
        Us,

        [EnumMember(Value = "ns")]
        Ns,

        Second = S
    }
}
