using System;

namespace Briretec.Mos.License
{
   /// <summary>
   /// The demo state of one feature of the running license manager, for code that has no access
   /// to the manager itself (see <see cref="MonLicenseManager.GetDemoInfo"/>).
   /// </summary>
   public sealed class MonDemoInfo
   {
      private readonly MonLicenseManager _manager;
      private readonly string _feature;

      internal MonDemoInfo(MonLicenseManager manager, string feature)
      {
         _manager = manager ?? throw new ArgumentNullException(nameof(manager));
         _feature = feature ?? throw new ArgumentNullException(nameof(feature));
         FeatureFriendlyName = MonFeatures.Features.TryGetValue(feature, out string name) ? name : feature;
      }

      /// <summary>
      /// The name of the feature as it is shown to the user.
      /// </summary>
      public string FeatureFriendlyName { get; }

      /// <summary>
      /// Starts the demo timer of the feature unless a license covers the feature.
      /// </summary>
      /// <param name="demoStarted">True only for the call that started the timer.</param>
      public void StartExpressionDemoIfNotLicensed(out bool demoStarted)
      {
         demoStarted = _manager.StartDemoIfNotLicensed(_feature, MonFeatureRules.ExpressionsKey);
      }
   }
}
