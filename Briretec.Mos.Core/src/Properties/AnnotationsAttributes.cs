/*
 * Value sets for assertion conditions, collection access, implicit-use kinds and implicit-use
 * targets, several of them marked PublicAPI.
 */
using System;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Properties
{

  public enum AssertionConditionType
  {
    [PublicAPI] IS_TRUE = 0,

    [PublicAPI] IS_FALSE = 1,

    [PublicAPI] IS_NULL = 2,

    [PublicAPI] IS_NOT_NULL = 3
  }

  [Flags]
  public enum CollectionAccessType
  {
    None = 0,
    [PublicAPI] Read = 1,

    [PublicAPI] ModifyExistingContent = 2,

    /// <summary>
    /// UpdatedContent is 2 | 4 = 6, so it always includes the ModifyExistingContent bit.
    /// </summary>
    [PublicAPI] UpdatedContent = ModifyExistingContent | 4
  }

  [PublicAPI, Flags]
  public enum ImplicitUseKindFlags
  {
    /// <summary>
    /// Default is 1 | 2 | 4 = 7, so InstantiatedNoFixedConstructorSignature (8) is not part of it.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

    [PublicAPI] Access = 1,

    [PublicAPI] Assign = 2,

    [PublicAPI] InstantiatedWithFixedConstructorSignature = 4,

    [PublicAPI] InstantiatedNoFixedConstructorSignature = 8,
  }

  [PublicAPI, Flags]
  public enum ImplicitUseTargetFlags
  {
    Default = Itself,

    [PublicAPI] Itself = 1,

    [PublicAPI] Members = 2,

    [PublicAPI] WithMembers = Itself | Members
  }
}
