/*
 * Declares marker attributes for nullability, string formatting, property-change notification,
 * localization and attribute base-type rules. They carry only the values given to their
 * constructors; nothing in this file reads them. Suppressing warning 1591 lets these public types
 * go without XML documentation comments.
 */
using System;

#pragma warning disable 1591

namespace Briretec.Mos.Client.Properties {
  /// <summary>
  /// Each AttributeUsage list limits where the marker may be placed; using it on any other target
  /// is a compile error.
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Property
      | AttributeTargets.Field | AttributeTargets.Event
      | AttributeTargets.Parameter | AttributeTargets.Delegate)]
  public sealed class CanBeNullAttribute : Attribute { }

  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Property
      | AttributeTargets.Field | AttributeTargets.Event
      | AttributeTargets.Parameter | AttributeTargets.Delegate)]
  public sealed class NotNullAttribute : Attribute { }

  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Property
      | AttributeTargets.Field | AttributeTargets.Parameter
      | AttributeTargets.Delegate)]
  public sealed class ItemNotNullAttribute : Attribute { }

  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Property
      | AttributeTargets.Field | AttributeTargets.Parameter
      | AttributeTargets.Delegate)]
  public sealed class ItemCanBeNullAttribute : Attribute { }

  [AttributeUsage(
    AttributeTargets.Constructor | AttributeTargets.Method
      | AttributeTargets.Property | AttributeTargets.Delegate)]
  public sealed class StringFormatMethodAttribute : Attribute {
    /// <summary>
    /// The parameter name is stored as given, with no check that such a parameter exists.
    /// </summary>
    public StringFormatMethodAttribute(string formatParameterName) {
      FormatParameterName = formatParameterName;
    }

    /// <summary>
    /// The private setter fixes the value once the constructor has run.
    /// </summary>
    public string FormatParameterName { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class InvokerParameterNameAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute {
    public NotifyPropertyChangedInvocatorAttribute() { }
    /// <summary>
    /// The parameterless overload leaves ParameterName null.
    /// </summary>
    public NotifyPropertyChangedInvocatorAttribute(string parameterName) {
      ParameterName = parameterName;
    }

    public string ParameterName { get; private set; }
  }

  [AttributeUsage(AttributeTargets.All)]
  public sealed class LocalizationRequiredAttribute : Attribute {
    /// <summary>
    /// The parameterless form means Required is true.
    /// </summary>
    public LocalizationRequiredAttribute() : this(true) { }
    public LocalizationRequiredAttribute(bool required) {
      Required = required;
    }

    public bool Required { get; private set; }
  }

  [AttributeUsage(
    AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
  public sealed class CannotApplyEqualityOperatorAttribute : Attribute { }

  /// <summary>
  /// The attribute names Attribute as its own required base type, and AllowMultiple lets a class
  /// carry it more than once.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  [BaseTypeRequired(typeof(Attribute))]
  public sealed class BaseTypeRequiredAttribute : Attribute {
    public BaseTypeRequiredAttribute([NotNull] Type baseType) {
      BaseType = baseType;
    }

    [NotNull]
    public Type BaseType { get; private set; }
  }
}
