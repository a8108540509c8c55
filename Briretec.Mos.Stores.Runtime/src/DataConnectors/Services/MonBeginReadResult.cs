/*
 * Describes how beginning a read turned out: the shared Success instance has no error, while the
 * public constructor sets HasErrors and keeps the given exception as SuppressedError.
 */
namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  using System;

  public class MonBeginReadResult
  {
    public static readonly MonBeginReadResult Success = new MonBeginReadResult(false, null);

    private MonBeginReadResult(bool hasErrors, Exception suppressedError)
    {
      this.HasErrors = hasErrors;
      this.SuppressedError = suppressedError;
    }

    public MonBeginReadResult(Exception error)
      : this(true, error)
    {
    }

    public bool HasErrors { get; }

    public Exception SuppressedError { get; }
  }
}
