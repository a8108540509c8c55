namespace Briretec.Mos.Stores.Annotations
{
  using System;

  // ReSharper disable UnusedAutoPropertyAccessor.Global
  // ReSharper disable IntroduceOptionalParameters.Global
  // ReSharper disable MemberCanBeProtected.Global
  // ReSharper disable InconsistentNaming

  [Flags]
  public enum ImplicitUseTargetFlags
  {
    /// <summary>
    /// Declared before Itself but still valid in C#, since enum members may refer to later members.
    /// Default resolves to 1.
    /// </summary>
    Default = Itself,
    Itself = 1,           // Mark as used itself
    Members = 2,          // Mark all its members as used
    /// <summary>
    /// Itself | Members gives 1 | 2 = 3.
    /// </summary>
    WithMembers = Itself | Members
  }

  /// <summary>
  /// Specify what is considered used implicitly.
  /// </summary>
  [Flags]
  public enum ImplicitUseKindFlags
  {
    /// <summary>
    /// Access | Assign | InstantiatedWithFixedConstructorSignature gives 1 | 2 | 4 = 7.
    /// InstantiatedNoFixedConstructorSignature (8) is not part of the default.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

    /// <summary>
    /// Odd usages: e.g. unused return values
    /// </summary>
    Access = 1 << 0,

    /// <summary>
    /// Assigns to the field.
    /// </summary>
    Assign = 1 << 1,

    /// <summary>
    /// Class got instantiated without calling explicitly a constructor (e.g. DTO classes mapped from a JSON document)
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 1 << 2,

    /// <summary>
    /// Class got instantiated without specifying a specific explicit constructor (e.g. constructor injection)
    /// </summary>
    InstantiatedNoFixedConstructorSignature = 1 << 3,
  }

  /// <summary>
  /// UpdatedContent is 2 | 4 = 6, so testing it for ModifyExistingContent is true. HasFlag(None) is
  /// always true, so compare with None using == instead.
  /// </summary>
  [Flags]
  public enum CollectionAccessType
  {
    /// <summary>
    /// Method does not use or modify content of the collection.
    /// </summary>
    None = 0,

    /// <summary>
    /// Method only reads content of the collection but does not modify it.
    /// </summary>
    Read = 1,

    /// <summary>
    /// Method can change content of the collection but does not add new elements.
    /// </summary>
    ModifyExistingContent = 2,

    /// <summary>
    /// Method can add new elements to the collection.
    /// </summary>
    UpdatedContent = ModifyExistingContent | 4
  }

  /// <summary>
  /// Specify whether method, constructor or property assert the truth of the condition, passed as first arguments.
  /// </summary>
  public enum AssertionConditionType
  {
    /// <summary>
    /// Method assert that value, passed as first parameter, is <c>true</c>.
    /// </summary>
    IS_TRUE = 0,

    /// <summary>
    /// Method assert that value, passed as first parameter, is <c>false</c>.
    /// </summary>
    IS_FALSE = 1,

    /// <summary>
    /// Method assert that value, passed as first parameter, is <c>null</c>.
    /// </summary>
    IS_NULL = 2,

    /// <summary>
    /// Method assert that value, passed as first parameter, is not <c>null</c>.
    /// </summary>
    IS_NOT_NULL = 3,
  }

  // ReSharper restore InconsistentNaming
  // ReSharper restore IntroduceOptionalParameters.Global
  // ReSharper restore MemberCanBeProtected.Global
  // ReSharper restore UnusedAutoPropertyAccessor.Global
}
