/*
 * Defines the system user: a text-identified security object with an enabled flag, a salted
 * password hash and a collection of granted roles. Role grants look up roles in the security
 * manager's role collection and add MonUserRole entries to the user's own collection, whose change
 * notifications are forwarded to ChildItemsChanged subscribers. Public methods such as GrantRole,
 * GrantAll, RevokeRole and RevokeAll build arguments for the attributed private operations, which
 * carry permission and caller-access attributes. Salt and hash are only generated or replaced when
 * the context is a server context, and the salt must exist before the hash is computed from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Common.Infrastructure.Errors;

namespace Briretec.Mos.Core.Security
{
	/// <summary>
	/// Пользователь системы.
	/// </summary>
	[DisplayName("User")]
	[MonObjectMetadata(typeof(MonObjectMetadata), "UserProperties", "UserPropertiesOrder")]
	public sealed class MonUser : MonTextIdObject<MonSecurityManager, MonRuntimeUser, MonUserPrototype>,
		IMonHierarchicalNodeInternal<MonStampId, MonUserRole>, IMonContainsJsonMemberSettings,
		IMonIndexInfoProvider
	{
		#region Constants and Static Fields

		/// <summary>
		/// Имя супер-пользователя.
		/// </summary>
		public const string SUPERUSER_ID = "admin";

		/// <summary>
		/// Single shared validator instance used by SetPassword to check every new password before
		/// any salt or hash is changed.
		/// </summary>
		private static readonly MonUserPasswordValidator PasswordValidator = new MonUserPasswordValidator();
		
		public static readonly MonTextId SuperUserId = new MonTextId(SUPERUSER_ID);

		public const string DEFAULT_PASSWORD = "";

		#endregion

		#region Static Methods

		/// <summary>
		/// Turns the 16 bytes of a fresh GUID into hex and strips the dashes, giving a 32-character
		/// uppercase hex string, so each call yields a new salt.
		/// </summary>
		internal static string CreateSalt()
		{
			return BitConverter.ToString(Guid.NewGuid().ToByteArray(), 0, 16).Replace("-", string.Empty);
		}

		/// <summary>
		/// Builds the predefined superuser with the given role, a stamp from the predefined serial
		/// number for the admin id, and a hash of DEFAULT_PASSWORD under a fresh salt; the state is
		/// then marked unchanged so the built object does not show up as a pending edit.
		/// </summary>
		internal static MonUser CreateAdmin(Guid uuid, MonUserRole adminRole)
		{
			var serialNumber = MonObjectStamp.PredefinedSerialNumbers.GetByFirst(SuperUserId.Text);

			var stamp = new MonObjectStamp(uuid, serialNumber);
			var salt = CreateSalt();
			var hash = MonRuntimeUser.GetPasswordHash(DEFAULT_PASSWORD, salt);

			var result = new MonUser(new MonTextId(SUPERUSER_ID), new[] { adminRole }, hash, stamp, salt)
			{
				IsEnabled = true
			};

			result.State.SetAsUnchanged();

			return result;
		}

		/// <summary>
		/// Определить является ли учетная запись супер-пользователем.
		/// </summary>
		/// <param name="user">Пользователь.</param>
		/// <returns>Признак является ли учетная запись супер-пользователем.</returns>
		public static bool IsSuperUser([NotNull] MonUser user)
		{
			#region Argument Validation

			if (user == null)
			{
				throw new ArgumentNullException("user");
			}

			#endregion

			// Compares only the ID, so a user renamed away from the superuser id is no longer
			// treated as the superuser by this check.
			return user.ID == SuperUserId;
		}

		#endregion

		#region Fields

		/// <summary>
		/// Список ролей, которым принадлежит данный пользователь.
		/// </summary>
		private readonly MonUserRoleCollection _roles;

		[MonAspectSettings(RelatedProperties = new[] { "PasswordHash" })]
		private string _passwordHash;

		[MonAspectSettings(RelatedProperties = new[] { "IsEnabled" })]
		private bool _isEnabled = true;

		[MonAspectSettings(RelatedProperties = new[] { "Salt" })]
		private string _salt;

		#endregion

		#region Constructors

		/// <summary>
		/// Starts with an empty role collection; a salt is generated only under a server context,
		/// so a user created elsewhere has no salt until SetHashAndSalt or a server-side
		/// SetPassword assigns one.
		/// </summary>
		internal MonUser(IMonContext context, MonTextId id, MonInstanceOptions options)
			: base(context, id, options)
		{
			_roles = new MonUserRoleCollection(this, Array.Empty<MonUserRole>());

			if (Context is IMonServerContext)
			{
				Salt = CreateSalt();
			}
		}

		/// <summary>
		/// Used by CreateAdmin to build a user with a known hash, stamp, salt and roles, bypassing
		/// the context-based constructor.
		/// </summary>
		private MonUser(MonTextId id, IEnumerable<MonUserRole> roles, string passwordHash, MonObjectStamp stamp, string salt)
			: base(id, stamp)
		{
			PasswordHash = passwordHash;
			Salt = salt;
			_roles = new MonUserRoleCollection(this, roles);
		}

		#endregion

		#region Properties

		[MonPermission(MonSecurityPermissions.UpdateUser)]
		[MonCallerAccess(IsAllowed = true)]
		[MonUserIdValidation]
		[DisplayName("Name")]
		public override MonTextId ID
		{
			get { return base.ID; }
			set { base.ID = value; }
		}

		[MonPermission(MonSecurityPermissions.UpdateUser)]
		[MonCallerAccess(IsAllowed = true)]
		[MonUserEnableValidation(FieldName = "Enabled")]
		[DisplayName("Enabled")]
		public bool IsEnabled
		{
			get { return _isEnabled; }
			set { _isEnabled = value; }
		}

		[MonChildContainer]
		public IEnumerable<MonUserRole> Roles
		{
			get
			{
				// In default data file mode the collection is copied without taking the context
				// lock; otherwise the copy is made under Context.SyncRoot, so callers get a
				// snapshot array that later grants or revocations do not change.
				if (MonMosUtils.IsDefaultDataFileMode)
				{
					return _roles.ToArray();
				}

				lock (Context.SyncRoot)
				{
					return _roles.ToArray();
				}
			}
		}

		[MonAspectSettings(SkipWarning = true)]
		[MonJsonMemberSettings(IgnoreSerializationForClient = true)]
		public string PasswordHash
		{
			get { return _passwordHash; }
			private set
			{
				// Assigning the current value returns early and leaves the field untouched; Salt
				// uses the same check.
				if (value == PasswordHash)
				{
					return;
				}

				_passwordHash = value;
			}
		}

		[MonAspectSettings(SkipWarning = true)]
		[MonJsonMemberSettings(IgnoreSerializationForClient = true)]
		public string Salt
		{
			get { return _salt; }
			private set
			{
				if (value == Salt)
				{
					return;
				}

				_salt = value;
			}
		}

		#endregion

		#region Instance Methods

		protected override void FillChildItems(List<IMonTrackingObject> items)
		{
			base.FillChildItems(items);

			// Adds the granted roles to the tracked child items so they are handled together with
			// the user.
			items.AddRange(_roles);
		}

		#endregion

		#region MonTrackingObject Implementation

		/// <summary>
		/// Only the superuser counts as static.
		/// </summary>
		public override bool IsStatic => ID == SuperUserId;

		protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
		{
			#region Preconditions

			// Only changes from the user's own role collection are expected here; the arguments
			// are then cast to role-typed arguments and passed to RolesChanged subscribers.
			if (!ReferenceEquals(sender, _roles))
			{
				throw new ArgumentException("args");
			}

			#endregion

			RaiseChildItemsChanged((IMonCollectionChangedArgs<MonUserRole>)args);
		}

		#endregion

		#region MonRuntimeObject Implementation

		public override MonUserPrototype GetKnownPrototype(MonPrototypeSettings settings)
		{
			return new MonUserPrototype(this, settings);
		}

		#endregion

		#region Events

		private event EventHandler<IMonCollectionChangedArgs<MonUserRole>> RolesChanged;

		/// <summary>
		/// The interface event is backed by the private RolesChanged event, which
		/// RaiseChildItemsChanged invokes.
		/// </summary>
		event EventHandler<IMonCollectionChangedArgs<MonUserRole>> IMonHierarchicalNode<MonUserRole>.ChildItemsChanged
		{
			add { RolesChanged += value; }
			remove { RolesChanged -= value; }
		}

		#endregion

		#region Event Invocation Methods

		private void RaiseChildItemsChanged(IMonCollectionChangedArgs<MonUserRole> e)
		{
			RolesChanged?.Invoke(this, e);
		}

		#endregion

		#region IMonHierarchicalNodeInternal Implementation

		IMonObjectCollection<MonStampId, MonUserRole> IMonHierarchicalNodeInternal<MonStampId, MonUserRole>.Collection
		{
			get { return _roles; }
		}

		#endregion

		#region Instance Methods

		/// <summary>
		/// Wraps the role in a new MonUserRole and adds it; a DuplicateIdException from the
		/// collection, when the role is already granted, is rethrown as an ArgumentException naming
		/// the role.
		/// </summary>
		internal MonUserRole GrantRoleInternal(MonRole role, MonInstanceOptions initialValidation)
		{
			var userRole = new MonUserRole(Context, role, initialValidation);

			try
			{
				_roles.AddItem(userRole);

				return userRole;
			}
			catch (DuplicateIdException)
			{
				throw new ArgumentException(string.Format(Resources.Error_MonUser_ThrowOrAddMany_RoleAlreadyGranted,
					role.ID.Text));
			}
		}

		[MonCallerAccess]
		[MonPermission(MonSecurityPermissions.UpdateUser)]
		[DisplayName("Grant role(s)")]
		private void GrantRoles([NotNull] IList<MonTextId> ids, [NotNull] IList<MonObjectStamp> stamps)
		{
			#region Argument Validation

			if (ids == null)
			{
				throw new ArgumentNullException("ids");
			}

			if (stamps == null)
			{
				throw new ArgumentNullException("stamps");
			}

			// ids and stamps are parallel lists, so pair i describes one role and both must have
			// equal length.
			if (ids.Count != stamps.Count)
			{
				throw new ArgumentException("Wrong collection size", "ids");
			}

			#endregion

			var securityManager = (IMonHierarchicalNodeInternal<MonTextId, MonRole>)Context.SecurityManager;
			var collection = securityManager.Collection;

			for (var i = 0; i < stamps.Count; i++)
			{
				var roleId = ids[i];
				var roleStamp = stamps[i];

				// A role is found by both its id and its stamp; a missing collection or no match
				// throws, and pairs before the failing one have already been granted by earlier
				// iterations.
				var role = collection?.GetItemByIdEx(roleId, roleStamp);

				if (role == null)
				{
					throw new ArgumentException(string.Format(Resources.Error_Common_UnableToFoundObjectByStamp, roleStamp));
				}

				GrantRoleInternal(role, MonInstanceOptions.AsNew());
			}
		}

		public void GrantRole([NotNull] MonRole role)
		{
			#region Argument Validation

			if (role == null)
			{
				throw new ArgumentNullException("role");
			}

			#endregion

			// Routes a single role through the attributed GrantRoles operation as one-element
			// lists.
			GrantRoles(new[] { role.ID }, new[] { role.Stamp });
		}

		[MonCallerAccess]
		[MonPermission(MonSecurityPermissions.UpdateUser)]
		[DisplayName("Grant all")]
		private void GrantAllPrivate([Annotations.NotNull] MonConcurrencyCheck check)
		{
			#region Argument Validation

			if (check == null)
			{
				throw new ArgumentNullException("check");
			}

			#endregion

			// MonConcurrencyCheck.Skip makes the call a no-op.
			if (ReferenceEquals(check, MonConcurrencyCheck.Skip))
			{
				return;
			}

			var securityManager = ((IMonHierarchicalNodeInternal<MonTextId, MonRole>)Context.SecurityManager);
			var collection = securityManager.Collection;

			if (collection == null)
			{
				throw new MonConcurrentAccessException();	
			}

			// Verifies that the role collection still matches the index and uid from the check
			// before anything is granted.
			collection.ThrowOrCheckConcurrency(check.Index, check.Uid);

			// Grants roles from position 0 through check.Index inclusive; with Index 4 the first
			// five roles are visited, and those already present in the user's collection by stamp
			// id are skipped.
			foreach (var role in collection.GetSpan(0, check.Index + 1))
			{
				var stamp = MonStampId.CreateFrom(role);

				if (_roles?.GetItemById(stamp) == null)
				{
					GrantRoleInternal(role, MonInstanceOptions.AsNew());
				}
			}
		}

		public void GrantAll()
		{
			if (Context.SecurityManager.Roles.Length != 0)
			{
				// The check is taken from the current role list, so GrantAllPrivate covers every
				// role known at this moment; with no roles nothing is called.
				var check = MonMosUtils.GetLastConcurrencyCheck<MonRole>(Context.SecurityManager.Roles);

				GrantAllPrivate(check);
			}
		}

		[MonCallerAccess]
		[MonPermission(MonSecurityPermissions.UpdateUser)]
		[DisplayName("Revoke role(s)")]
		private void RevokeRoles(IList<MonStampId> ids, IList<MonObjectStamp> stamps)
		{
			_roles?.RemoveItems(ids, stamps);
		}

		public void RevokeRole([NotNull] MonRole role)
		{
			#region Argument Validation

			if (role == null)
			{
				throw new ArgumentNullException("role");
			}

			#endregion

			// Looks the role up by its stamp id; when the user does not hold it, nothing happens.
			var stamp = MonStampId.CreateFrom(role);
			var userRole = _roles.GetItemById(stamp);

			if (userRole != null)
			{
				RevokeRoles(new[] { userRole.ID }, new[] { userRole.Stamp });
			}
		}

		[MonCallerAccess]
		[MonPermission(MonSecurityPermissions.UpdateUser)]
		[DisplayName("Revoke all")]
		private void RevokeAllPrivate(MonConcurrencyCheck check)
		{
			// Clearing goes through the shared collection utility together with the concurrency
			// check taken in RevokeAll.
			MonCollectionUtils.ClearUtils<MonStampId, MonUserRole>(_roles, check);
		}

		public void RevokeAll()
		{
			// An empty or missing role collection skips the call, so no concurrency check is built
			// for it.
			if (_roles?.Count > 0)
			{
				var check = MonMosUtils.GetLastConcurrencyCheck((IMonObjectCollection<MonStampId, MonUserRole>)_roles);

				RevokeAllPrivate(check);
			}
		}
		
		[MonCallerAccess]
		[MonPermission(MonSecurityPermissions.UpdateUser)]
		[MonTransactionSettings(Hide = true)]
		[DisplayName("Change password")]
		public void SetPassword([NotNull] string newPassword)
		{
			// Validation runs first, so a rejected password leaves both salt and hash unchanged,
			// also outside a server context.
			PasswordValidator.ValidateValue(this, newPassword);

			if (Context is IMonServerContext)
			{
				// A new salt is made on every password change, so equal passwords never keep the
				// same hash; the salt must be set before the hash because the hash is computed
				// from Salt. Both are set as the replay of a property update, so they are recorded.
				MonPropertyCallerInfo.Set(this, nameof(Salt), CreateSalt());
				MonPropertyCallerInfo.Set(this, nameof(PasswordHash), MonRuntimeUser.GetPasswordHash(newPassword, Salt));
			}
		}

		/// <summary>
		/// Replaces hash and salt directly, without password validation, and only under a server
		/// context; elsewhere the call has no effect.
		/// </summary>
		internal void SetHashAndSalt([NotNull] string newPasswordHash, [NotNull] string salt)
		{
			if (Context is IMonServerContext)
			{
				PasswordHash = newPasswordHash;
				Salt = salt;
			}
		}

		#endregion

		#region Instance Methods

		protected override MonRuntimeUser GetRuntimeInstanceImpl()
		{
			// Each call returns a new runtime wrapper built from this user.
			return new MonRuntimeUser(this);
		}

		#endregion
	}
}
