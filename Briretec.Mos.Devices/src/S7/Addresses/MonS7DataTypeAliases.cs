/*
 * S7 type aliases numbered 0 to 15, with short and long spellings, such as W and Word, as
 * neighbouring values.
 */
namespace Briretec.Mos.Devices.S7.Addresses
{
    public enum MonS7DataTypeAliases
    {
        X = 0,
        Dbx = 1,
        B = 2,
        Byte = 3,
        W = 4,
        Word = 5,
        I = 6,
        Int = 7,
        Dw = 8,
        Dword = 9,
        Di = 10,
        Dint = 11,
        Real = 12,
        Char = 13,
        Dt = 14,
        Time = 15
    }
}
