using System;

namespace Briretec.Mos.License.Properties
{
   /// <summary>
   /// The value of the marked element could be null sometimes. An annotation for static analysis; it carries no
   /// runtime behaviour.
   /// </summary>
   [AttributeUsage(
      AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
      AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
   public sealed class CanBeNullAttribute : Attribute
   {
   }
}
