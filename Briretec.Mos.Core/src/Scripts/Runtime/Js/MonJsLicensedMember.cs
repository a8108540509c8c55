/*
 * Attribute naming the license feature and constraint that MonJsDependingObject.CheckLicense2
 * passes to the license manager for a class or member.
 */
using System;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
    public class MonJsLicensedMember : Attribute
    {
        public MonJsLicensedMember(string feature, string constraint)
        {
            Feature = feature;
            Constraint = constraint;
        }

        public string Feature { get; }

        public string Constraint { get; }
    }
}
