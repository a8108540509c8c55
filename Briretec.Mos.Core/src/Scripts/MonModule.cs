/*
 * Represents a script module: a named object that holds source text and that a runtime module
 * instance and a merge prototype are built from. Changing the name or the code needs the
 * module-update permission. Code can be set whole or changed by applying text patches to the
 * current text. The new text is then written back through the property-update path. A module does
 * not accept change notifications from children.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DiffMatchPatch;
using System.Linq.Expressions;
using System.Reflection;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Scripts {
  [DisplayName("Module")]
  [MonObjectMetadata(typeof(MonObjectMetadata), "ModuleProperties", "ModulePropertiesOrder")]
  public sealed class MonModule : MonTextIdObject<MonScriptManager, IMonRuntimeModule, MonModulePrototype>, IMonScript {
    [MonAspectSettings(RelatedProperties = new[] { "Code" })]
    private string _code = string.Empty;

    internal MonModule(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options) {
    }

    protected MonModule(MonTextId id, MonObjectStamp stamp) : base(id, stamp) {
    }

    #region Properties

    [MonPermission(MonScriptPermissions.UpdateModule), MonCallerAccess(IsAllowed = true), DisplayName("Name")]
    public override MonTextId ID {
      get { return base.ID; }
      set { base.ID = value; }
    }

    /// <summary>
    /// Change notifications from children are not supported for a module.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="IMonCollectionChangedArgs{TrackingObject}"/> instance containing the event data.</param>
    /// <exception cref="System.NotSupportedException"></exception>
    protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args) {
      // Any child collection change reported to a module fails here instead of being ignored.
      throw new NotSupportedException();
    }

    #region Merge

    /// <summary>
    /// Gets the deserialization target.
    /// </summary>
    /// <param name="settings">The settings.</param>
    /// <returns></returns>
    public override MonModulePrototype GetKnownPrototype(MonPrototypeSettings settings) {
      // The prototype is built from this module's current state and the given settings.
      return new MonModulePrototype(this, settings);
    }

    #endregion

    #region Runtime

    protected override IMonRuntimeModule GetRuntimeInstanceImpl() {
      // The factory receives this module as the source for the runtime instance.
      return MonRuntimeFactory.CreateInstance<IMonRuntimeModule, MonModule>(this);
    }

    #endregion

    #endregion

    #region Script

    [MonPermission(MonScriptPermissions.UpdateModule), MonCallerAccess(IsAllowed = true), DisplayName("Code")]
    public string Code {
      get { return _code; }
      set { _code = value; }
    }

    [MonPermission(MonScriptPermissions.UpdateModule), MonCallerAccess(IsAllowed = true)]
    public void UpdateCode(MonCodePatch[] patches) {
      var diff = new diff_match_patch();
      // patch_apply locates each patch by its surrounding context, so it can still apply when the
      // text has shifted; element 0 of the returned array is the patched text.
      var result = (object[])diff.patch_apply(patches.Select(x => x.Patch).ToList(), Code);
      // Set as the replay of a property update, the path of client edits, so the change is
      // recorded.
      MonPropertyCallerInfo.Set(this, nameof(Code), result[0]);
    }

    #endregion
  }
}
