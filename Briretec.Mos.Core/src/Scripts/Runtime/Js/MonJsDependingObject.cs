/*
 * Base for script objects tied to a runtime object, with a license check driven by
 * MonJsLicensedMember attributes on the subclass or its members. CheckLicense2 first looks in a
 * static cache shared by all subclasses, keyed by runtime type plus either "*" for a class-level
 * attribute or the member name. On a miss it reads the attribute by reflection, runs the check and
 * caches the attribute.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
    public abstract class MonJsDependingObject : MonJsObject
    {
        private static readonly ConcurrentDictionary<(Type TargetType, string MemberName), MonJsLicensedMember> Cache
            = new();

        protected MonJsDependingObject(IMonRuntimeObject target)
        {
            this.Target = target;
        }

        /// <summary>
        /// Uses Target itself when it is an expression, otherwise Target's Parent; returns null
        /// when that parent is not an IMonRuntimeObject.
        /// </summary>
        protected string GetExpressionId()
        {
            var res = this.Target switch
            {
                IMonRuntimeExpression _ => this.Target,
                _ => this.Target.Parent as IMonRuntimeObject
            };

            return res?.GetId(MonRuntimeStateType.Current).ToString();
        }

        public void CheckLicense2(string memberName)
        {
            var thisType = GetType();
            var cacheKeyClass = (TargetType: thisType, MemberName: "*");
            var cacheKeyMember = (TargetType: thisType, MemberName: memberName);

            // The cache stores only attributes, so CheckAvailability still runs on every call;
            // only the reflection is skipped.
            if (Cache.TryGetValue(cacheKeyClass, out var lm) ||
                Cache.TryGetValue(cacheKeyMember, out lm))
            {
                Target.RuntimeContext.LicenseManager.CheckAvailability(lm.Feature, lm.Constraint, GetExpressionId());
                return;
            }

            // Check class
            if (thisType.GetCustomAttributes(typeof(MonJsLicensedMember), false).FirstOrDefault() is MonJsLicensedMember attr)
            {
                Target.RuntimeContext.LicenseManager.CheckAvailability(attr.Feature, attr.Constraint, GetExpressionId());
                Cache.TryAdd(cacheKeyClass, attr);
                return;
            }

            // Check member
            var memberName1 = memberName.ToUpperFirstChar();
            var memberInfos = GetType().GetMember(memberName1);
            MonJsLicensedMember licensedMember = null;

            if (memberInfos.Length > 0)
            {
                var member = memberInfos[0];

                licensedMember = member switch
                {
                    System.Reflection.MethodInfo method => method.GetCustomAttributes(typeof(MonJsLicensedMember), false).FirstOrDefault() as MonJsLicensedMember,
                    System.Reflection.PropertyInfo prop => prop.GetCustomAttributes(typeof(MonJsLicensedMember), false).FirstOrDefault() as MonJsLicensedMember,
                    _ => null
                };
            }

            if (licensedMember != null)
            {
                Target.RuntimeContext.LicenseManager.CheckAvailability(licensedMember.Feature, licensedMember.Constraint, GetExpressionId());
                Cache.TryAdd(cacheKeyMember, licensedMember);
            }
        }

        public IMonRuntimeObject Target { get; }
    }
}
