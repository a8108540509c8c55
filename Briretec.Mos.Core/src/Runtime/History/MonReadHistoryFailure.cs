/*
 * Result that always reports an error: TryGetData finds no data for any key, and Error carries the
 * exception given at construction.
 */
using System;

namespace Briretec.Mos.Core.Runtime.History
{
    public class MonReadHistoryFailure : IMonReadHistoryResult
    {
        public MonReadHistoryFailure(Exception error)
        {
            Error = error;
        }

        public bool TryGetData(int key, out IMonReadHistoryData result)
        {
            result = null;
            return false;
        }

        public bool HasError => true;

        public Exception Error { get; }
    }
}
