using System;

namespace Briretec.Mos.License
{
   /// <summary>
   /// The kind of a license file: a feature license gives the rules of its features, an add-on
   /// adds rules to them. A file names exactly one of the two.
   /// </summary>
   [Flags]
   public enum MonLicenseFlags
   {
      Feature = 1,
      AddOn = 2
   }
}
