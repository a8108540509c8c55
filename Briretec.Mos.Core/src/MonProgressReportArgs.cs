/*
 * Immutable event arguments that carry a progress message and a completion flag, both fixed when
 * the object is constructed.
 */
using System;

namespace Briretec.Mos.Core
{
    
    public class MonProgressReportArgs : EventArgs
    {
        public MonProgressReportArgs(string message, bool isCompleted)
        {
            Message = message;
            IsCompleted = isCompleted;
        }

        public bool IsCompleted { get; }
        public string Message { get; }
    }
    
}
