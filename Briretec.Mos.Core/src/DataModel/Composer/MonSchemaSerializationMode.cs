/*
 * Flags enum whose Stamp value is zero, so HasFlag(Stamp) is always true.
 */
using System;

namespace Briretec.Mos.Core.DataModel.Composer
{
    [Flags]
    public enum MonSchemaSerializationMode
    {
        Stamp = 0,
        Identifier = 1,
    }
}
