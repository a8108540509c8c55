/*
 * Carries one text message and its severity, which is Information unless the two-argument
 * constructor sets it.
 */
using Briretec.Common.Utils;
using System;

namespace Briretec.Mos.License
{
   public class MonPrintMessageEventArgs : EventArgs
   {
      public MonPrintMessageEventArgs(string message)
      {
         Message = message;
      }

      public MonPrintMessageEventArgs(string message, MonLogEventType severity)
      {
         Message = message;
         Severity = severity;
      }

      /// <summary>
      /// This initializer is what the one-argument constructor leaves in place.
      /// </summary>
      public MonLogEventType Severity { get; } = MonLogEventType.Information;

      public string Message { get; }
   }
}
