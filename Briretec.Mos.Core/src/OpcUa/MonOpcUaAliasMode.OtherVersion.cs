namespace Briretec.Mos.Core.OpcUa {
  /// <summary>
  /// Specifies the mode that is used to expose an alias.
  /// </summary>
  public enum MonOpcUaAliasMode {
    /// <summary>
    /// Exposes groups and tags but not expressions.
    /// </summary>
    GroupsTags,

    /// <summary>
    /// Exposes groups, tags, and expressions.
    /// </summary>
    GroupsTagsExpressions
  }
} // end namespace
