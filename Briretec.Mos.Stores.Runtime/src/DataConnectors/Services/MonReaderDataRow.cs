/*
 * Holds a reader row index as an immutable value.
 */
namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  using System;

  public readonly struct MonReaderDataRow
  {
    public MonReaderDataRow(int index)
    {
      Index = index;
    }

    public int Index { get; }
  }
}
