using System;

namespace Briretec.Mos.License
{
   /// <summary>
   /// A check for updates response from the Briretec web licensing service.
   /// </summary>
   public interface IMonCheckUpdatesResponse
   {
      Version NewVersion { get; }

      bool CriticalFixes { get; }

      string ProductName { get; }

      string ReleaseNotes { get; }
   }
}
