/*
 * Manages one security node's users and roles. The public create, delete and copy methods check
 * their arguments and then call permission-attributed internal or private methods, which act on
 * two child collections. Those collections stay null until FillCore builds them from the object
 * tree. FillCore also requires that the superuser role and the superuser exist and are linked.
 * Change notifications from either collection go through ChildItemsChangedCoreHandler to a typed
 * private event, and callers subscribe to that event through the matching hierarchical-node
 * interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Security
{
  /// <summary>
  /// The node interfaces are implemented twice, once for MonUser and once for MonRole, both keyed
  /// by MonTextId, so a caller picks the child collection by casting to the matching interface.
  /// </summary>
  public sealed class MonSecurityManager :
      MonManagerBase<MonRuntimeSecurityManager,
        MonManagerPrototype<MonSecurityManager>>,
      IMonHierarchicalNodeInternal<MonTextId, MonUser>,
      IMonHierarchicalNode<MonUser>,
      IMonHierarchicalNodeInternal<MonTextId, MonRole>,
      IMonHierarchicalNode<MonRole>
  {
    #region Public Methods

    [MonCallerAccess]
    [MonPermission(MonSecurityPermissions.CreateUser)]
    [DisplayName("Create User")]
    public MonUser CreateUser([NotNull] MonTextId id)
    {
      // The public path always passes AsNew options; CreateUserInternal lets other code in the
      // assembly supply different instance options.
      return CreateUserInternal(id, MonInstanceOptions.AsNew());
    }

    internal MonUser CreateUserInternal(
      [NotNull] MonTextId id,
      MonInstanceOptions options)
    {
      if (id == null)
      {
        throw new ArgumentNullException(nameof(id));
      }

      // The user is built against this manager's Context, and the id is checked before it is used.
      var user = new MonUser(Context, id, options);

      // The new user joins the collection before its password is set, so the set-password call
      // acts on a user the manager already holds.
      _users.AddItem(user);

      user.SetPassword("");

      return user;
    }

    /// <summary>
    /// The ids and stamps are parallel lists: each id travels with the stamp at the same position.
    /// </summary>
    [MonCallerAccess]
    [MonPermission(MonSecurityPermissions.DeleteUser)]
    [DisplayName("Delete User(s)")]
    private void DeleteUsers(
      IList<MonTextId> ids,
      [NotNull] IList<MonObjectStamp> stamps)
    {
      // Before FillCore has built the collection, this call removes nothing and does not fail.
      if (_users != null)
      {
        _users.RemoveItems(ids, stamps);
      }
    }

    public void DeleteUser([NotNull] MonUser user)
    {
      if (user == null)
      {
        throw new ArgumentNullException(nameof(user));
      }

      // A single user is wrapped into one-element id and stamp arrays, so it takes the same path
      // as a batch.
      DeleteUsers(
        new[] { user.ID },
        new[] { user.Stamp });
    }

    public void DeleteUsers([NotNull] IList<MonUser> users)
    {
      if (users == null)
      {
        throw new ArgumentNullException(nameof(users));
      }

      // Two passes over the same list keep the arrays aligned; for example, users [a, b] give ids
      // [a.ID, b.ID] and stamps [a.Stamp, b.Stamp]. An empty list gives two empty arrays.
      var ids = users.Select(x => x.ID).ToArray();
      var stamps = users.Select(x => x.Stamp).ToArray();

      DeleteUsers(ids, stamps);
    }

    [MonCallerAccess]
    [MonPermission(MonSecurityPermissions.DeleteUser)]
    [DisplayName("Delete User(s)")]
    private void DeleteUsersPrivate(
      int index,
      int count,
      MonObjectStamp uid)
    {
      if (_users != null)
      {
        _users.RemoveSpan(index, count, uid);
      }
    }

    /// <summary>
    /// When the collection is unbuilt or empty, the call does nothing, and index and count are
    /// never used.
    /// </summary>
    public void DeleteUsers(int index, int count)
    {
      if (_users?.Count > 0)
      {
        // This stamp is read from the item that GetItemByIndex returns for the index and count. It
        // is passed to RemoveSpan as uid together with the same index and count.
        var checker = _users.GetItemByIndex(index, count).Stamp;

        DeleteUsersPrivate(index, count, checker);
      }
    }

    [MonCallerAccess]
    [MonPermission(MonSecurityPermissions.CreateUser |
                   MonSecurityPermissions.UpdateUser)]
    [DisplayName("Copy user")]
    public MonUser CopyUser(MonTextId userId, MonStrongPath userPath)
    {
      // The single id and path are wrapped into one-element arrays, and element 0 of the result is
      // returned. Copies use deep prototype settings.
      return MonPathUtils.RecreateUser(this,
        new[] { userId },
        new[] { userPath },
        Context,
        MonPrototypeSettings.Deep)[0];
    }

    [MonCallerAccess]
    [MonPermission(MonSecurityPermissions.CreateUser |
                   MonSecurityPermissions.UpdateUser)]
    [DisplayName("Copy user(s)")]
    public MonUser[] CopyUsers(
      [NotNull] MonTextId[] userIds,
      [NotNull] MonStrongPath[] userPaths)
    {
      return MonPathUtils.RecreateUser(this,
        userIds,
        userPaths,
        Context,
        MonPrototypeSettings.Deep);
    }

    [MonCallerAccess]
    [MonPermission(MonSecurityPermissions.CreateUser |
                   MonSecurityPermissions.UpdateUser)]
    [DisplayName("Copy user(s)")]
    private MonUser[] CopyUsersPrivate(
      IList<MonTextId> ids,
      MonStrongPath sourcePath,
      int index,
      int count,
      MonObjectStamp checker)
    {
      return MonPathUtils.RecreateSpan<MonUser, MonTextId>(this,
        (ctx, id, opt) => new MonUser(ctx, id, opt),
        ids,
        sourcePath,
        index,
        count,
        checker,
        MonPrototypeSettings.Deep);
    }

    /// <summary>
    /// The source path is this manager's own object path. Unlike DeleteUsers(index, count), this
    /// method has no empty-collection guard before reading the stamp.
    /// </summary>
    public MonUser[] CopyUsers(IList<MonTextId> ids, int index, int count)
    {
      if (ids == null)
      {
        throw new ArgumentNullException(nameof(ids));
      }

      // The cast goes through the explicit Collection property, which returns _users.
      var checker = ((IMonHierarchicalNodeInternal<MonTextId, MonUser>)this)
        .Collection
        .GetItemByIndex(index, count)
        .Stamp;

      var sourcePath = MonPathUtils.GetObjectPath(this);

      return CopyUsersPrivate(
        ids,
        sourcePath,
        index,
        count,
        checker);
    }

    [MonCallerAccess]
    [MonPermission(MonSecurityPermissions.CreateRole)]
    [DisplayName("Create Role")]
    public MonRole CreateRole(MonTextId id)
    {
      // As with users, the public path always uses AsNew options.
      return CreateRoleInternal(id, MonInstanceOptions.AsNew());
    }

    internal MonRole CreateRoleInternal(
      MonTextId id,
      MonInstanceOptions options)
    {
      if (id == null)
      {
        throw new ArgumentNullException(nameof(id));
      }

      // Roles are built on the same Context as users and registered in _roles before they are
      // returned.
      var role = new MonRole(Context, id, options);

      _roles.AddItem(role);

      return role;
    }

    [MonCallerAccess]
    [MonPermission(MonSecurityPermissions.DeleteRole)]
    [DisplayName("Delete Role(s)")]
    private void DeleteRoles(
      [NotNull] IList<MonTextId> ids,
      [NotNull] IList<MonObjectStamp> stamps)
    {
      _roles.RemoveItems(ids, stamps);
    }

    public void DeleteRole(MonRole role)
    {
      if (role == null)
      {
        throw new ArgumentNullException(nameof(role));
      }

      // A single role becomes one-element id and stamp arrays for the batch delete.
      DeleteRoles(
        new[] { role.ID },
        new[] { role.Stamp });
    }

    public void DeleteRoles([NotNull] IList<MonRole> roles)
    {
      if (roles == null)
      {
        throw new ArgumentNullException(nameof(roles));
      }

      // The ids and stamps are built by separate passes in list order, so position i in each array
      // belongs to roles[i].
      var ids = roles.Select(x => x.ID).ToArray();
      var stamps = roles.Select(x => x.Stamp).ToArray();

      DeleteRoles(ids, stamps);
    }

    [MonCallerAccess]
    [MonPermission(MonSecurityPermissions.DeleteRole)]
    [DisplayName("Delete Role(s)")]
    private void DeleteRolesPrivate(
      int index,
      int count,
      MonObjectStamp uid)
    {
      if (_roles != null)
      {
        _roles.RemoveSpan(index, count, uid);
      }
    }

    public void DeleteRoles(int index, int count)
    {
      // An unbuilt or empty role collection turns this call into a no-op.
      if (_roles?.Count > 0)
      {
        var checker = _roles.GetItemByIndex(index, count).Stamp;

        DeleteRolesPrivate(index, count, checker);
      }
    }

    [MonCallerAccess]
    [MonPermission(MonSecurityPermissions.CreateRole |
                   MonSecurityPermissions.UpdateRole)]
    [DisplayName("Copy role")]
    public MonRole CopyRole(MonTextId roleId, MonStrongPath rolePaths)
    {
      // Roles are recreated through the generic Recreate<MonRole, MonTextId>, while users go
      // through RecreateUser. Element 0 is the single copy.
      return MonPathUtils.Recreate<MonRole, MonTextId>(this,
        new[] { roleId },
        new[] { rolePaths },
        Context,
        MonPrototypeSettings.Deep)[0];
    }

    [MonCallerAccess]
    [MonPermission(MonSecurityPermissions.CreateRole |
                   MonSecurityPermissions.UpdateRole)]
    [DisplayName("Copy role(s)")]
    public MonRole[] CopyRoles(
      [NotNull] MonTextId[] roleIds,
      [NotNull] MonStrongPath[] rolePrototypes)
    {
      return MonPathUtils.Recreate<MonRole, MonTextId>(this,
        roleIds,
        rolePrototypes,
        Context,
        MonPrototypeSettings.Deep);
    }

    [MonCallerAccess]
    [MonPermission(MonSecurityPermissions.CreateRole |
                   MonSecurityPermissions.UpdateRole)]
    [DisplayName("Copy role(s)")]
    private MonRole[] CopyRolesPrivate(
      IList<MonTextId> ids,
      MonStrongPath sourcePath,
      int index,
      int count,
      MonObjectStamp checker)
    {
      return MonPathUtils.RecreateSpan<MonRole, MonTextId>(this,
        (ctx, id, opt) => new MonRole(ctx, id, opt),
        ids,
        sourcePath,
        index,
        count,
        checker,
        MonPrototypeSettings.Deep);
    }

    public MonRole[] CopyRoles(IList<MonTextId> ids, int index, int count)
    {
      if (ids == null)
      {
        throw new ArgumentNullException(nameof(ids));
      }

      // The cast resolves to _roles through the explicit Collection property, and its stamp is
      // passed on as the checker.
      var checker = ((IMonHierarchicalNodeInternal<MonTextId, MonRole>)this)
        .Collection
        .GetItemByIndex(index, count)
        .Stamp;

      var sourcePath = MonPathUtils.GetObjectPath(this);

      return CopyRolesPrivate(
        ids,
        sourcePath,
        index,
        count,
        checker);
    }

    #endregion Public Methods

    #region Public Properties

    [MonChildContainer]
    public MonRole[] Roles
    {
      get
      {
        // The snapshot is taken under Context.SyncRoot, and ToArray returns a new array, so
        // callers can iterate it while the collection changes.
        lock (Context.SyncRoot)
        {
          return _roles.ToArray();
        }
      }
    }

    [MonChildContainer]
    public MonUser[] Users
    {
      get
      {
        lock (Context.SyncRoot)
        {
          return _users.ToArray();
        }
      }
    }

    #endregion Public Properties

    #region Private Methods

    /// <summary>
    /// The sender is matched by reference against the two collections, and the untyped args are
    /// cast to the matching typed form before the typed event is raised.
    /// </summary>
    protected override void ChildItemsChangedCoreHandler(
      object sender,
      IMonCollectionChangedArgs<IMonTrackingObject> e)
    {
      if (_roles == sender)
      {
        RaiseRolesChanged((IMonCollectionChangedArgs<MonRole>)e);
      }
      else if (_users == sender)
      {
        RaiseUsersChanged((IMonCollectionChangedArgs<MonUser>)e);
      }
      else
      {
        // Any sender other than the two collections is rejected with an ArgumentException.
        throw new ArgumentException(nameof(e));
      }
    }

    #region Live Object Prototype Methods

    public override MonManagerPrototype<MonSecurityManager> GetKnownPrototype(MonPrototypeSettings settings)
    {
      // The prototype wraps this manager and keeps only the Mode from the given settings.
      return new MonManagerPrototype<MonSecurityManager>(this, settings.Mode);
    }

    #endregion Live Object Prototype Methods

    #region Recycle Methods

    /// <summary>
    /// Base items come first, then users, then roles. A collection that is still null adds nothing.
    /// </summary>
    protected override void FillChildItems(List<IMonTrackingObject> items)
    {
      base.FillChildItems(items);

      if (_users != null)
      {
        items.AddRange(_users);
      }
      if (_roles != null)
      {
        items.AddRange(_roles);
      }
    }

    /// <summary>
    /// The roles must be built before the users, because the superuser's role is checked against
    /// the role instance found in _roles. Each failed check throws InvalidOperationException, with
    /// fields possibly already assigned.
    /// </summary>
    protected override void FillCore(IMonObjectTreeInfo objectTree)
    {
      SlotNumber = objectTree.Security.SlotNumber;

      // only support one level down for security objects,
      // so create the children of managers.

      // create roles
      _roles = new MonRoleCollection(this, objectTree.Security.Roles);

      // The role collection must contain MonRole.SuperUserRoleId, or filling stops here.
      var superUserRole = _roles.GetItemById(MonRole.SuperUserRoleId);

      if (superUserRole == null)
      {
        var message = string.Format(
          Resources.Error_SuperuserRoleNotFound,
          MonRole.SuperUserRoleId);

        throw new InvalidOperationException(message);
      }

      // create users
      _users = new MonUserCollection(this, objectTree.Security.Users);

      // The user collection must contain MonUser.SuperUserId.
      var superUser = _users.GetItemById(MonUser.SuperUserId);

      if (superUser == null)
      {
        var message = string.Format(
          Resources.Error_SuperuserNotFound,
          MonUser.SuperUserId);

        throw new InvalidOperationException(message);
      }

      // Only the superuser's first role assignment that passes IsSuperRole is checked.
      var superRole = superUser
        .Roles
        .FirstOrDefault(x => MonRole.IsSuperRole(x.Role));

      // Two cases give the same error: the superuser has no super role, or that role is not
      // superUserRole when compared with !=.
      if (superRole == null || superRole.Role != superUserRole)
      {
        throw new InvalidOperationException(
          Resources.Error_IllegalSuperuserRole);
      }

      if (Context is IMonClientContext)
      {
        foreach (var user in Users)
        {
        }
      }
    }

    #endregion Recycle Methods

    #region Events

    #region Users Changed

    /// <summary>
    /// This private event backs the explicit IMonHierarchicalNode&lt;MonUser&gt;.ChildItemsChanged
    /// event, so it is raised only from ChildItemsChangedCoreHandler.
    /// </summary>
    private event EventHandler<IMonCollectionChangedArgs<MonUser>> UsersChanged;

    private void RaiseUsersChanged(IMonCollectionChangedArgs<MonUser> e)
    {
      UsersChanged?.Invoke(this, e);
    }

    event EventHandler<IMonCollectionChangedArgs<MonUser>>
      IMonHierarchicalNode<MonUser>.ChildItemsChanged
    {
      // Subscribing through the interface attaches the handler directly to UsersChanged.
      add => UsersChanged += value;
      remove => UsersChanged -= value;
    }

    /// <summary>
    /// This property returns _users and is null until FillCore runs.
    /// </summary>
    IMonObjectCollection<MonTextId, MonUser>
      IMonHierarchicalNodeInternal<MonTextId, MonUser>.Collection => _users;

    #endregion Users Changed

    #region Roles Changed

    private event EventHandler<IMonCollectionChangedArgs<MonRole>> RolesChanged;

    private void RaiseRolesChanged(IMonCollectionChangedArgs<MonRole> e)
    {
      RolesChanged?.Invoke(this, e);
    }

    event EventHandler<IMonCollectionChangedArgs<MonRole>>
      IMonHierarchicalNode<MonRole>.ChildItemsChanged
    {
      // Handlers added through IMonHierarchicalNode<MonRole> go straight onto RolesChanged.
      add => RolesChanged += value;
      remove => RolesChanged -= value;
    }

    /// <summary>
    /// This property exposes _roles, which the copy-span methods use to read a checker stamp.
    /// </summary>
    IMonObjectCollection<MonTextId, MonRole>
      IMonHierarchicalNodeInternal<MonTextId, MonRole>.Collection => _roles;

    #endregion Roles Changed

    #endregion Events

    #region Utilities

    protected override MonRuntimeSecurityManager GetRuntimeInstanceImpl()
    {
      // Each call builds a new runtime wrapper around this manager.
      return new MonRuntimeSecurityManager(this);
    }

    #endregion Utilities

    #endregion Private Methods

    #region Private Fields

    /// <summary>
    /// Both collections are assigned only in FillCore, which is why several methods guard against
    /// null.
    /// </summary>
    private MonRoleCollection _roles;
    private MonUserCollection _users;

    #endregion Private Fields

    #region Public Constants

    /// <summary>
    /// The base constructor receives this fixed id as the manager's id.
    /// </summary>
    public static readonly MonTextId SecurityManagerId =
      new MonTextId("SecurityManager");

    /// <summary>
    /// The context holds one such manager, always under SecurityManagerId.
    /// </summary>
    internal MonSecurityManager([NotNull] IMonContext context, MonInstanceOptions options)
        : base(context, SecurityManagerId, options)
    {
    }

    #endregion Public Constants
  }
}
