using System;

namespace Briretec.Mos.Core.DataAddress
{
    /// <summary>
    /// A data address of a tag, ordered against other addresses of the given kind.
    /// </summary>
    public interface IMonDataAddress<in T> : IMonDataAddressBase, IComparable<T>
        where T : IMonDataAddressBase
    {
    }
}
