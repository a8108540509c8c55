using System;
using Briretec.Mos.License.Properties;

namespace Briretec.Mos.License.Errors
{
   /// <summary>
   /// Thrown when the demo period (or the trial period) of a feature has expired.
   /// </summary>
   public class MonDemoPeriodExpiredException : Exception
   {
      /// <param name="featureFullName">The name of the feature as it is shown to the user.</param>
      public MonDemoPeriodExpiredException(string featureFullName)
         : base(string.Format(Resources.Error_MonDemoTimeExceededException_DemoPeriodForHasExpired, featureFullName))
      {
      }
   }
}
