/*
 * Gives templates a read-only view of a final value state: its actual value, its status as an
 * integer and its UTC time.
 */
using System;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  public class MonScribanValueState
  {
    private readonly MonFinalValueState _fs;

    public MonScribanValueState(MonFinalValueState fs)
    {
      _fs = fs ?? throw new ArgumentNullException(nameof(fs));
    }

    public override string ToString()
    {
      // The timestamp uses the round-trip O format, so the output keeps full precision and kind.
      return $"{Value}, {Timestamp:O}, {Status}";
    }

    public object Value => _fs.ActualValue;

    public int Status => (int)_fs.Status;

    public DateTime Timestamp => _fs.UtcTime;
  }
}
