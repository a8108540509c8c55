/*
 * Marks an item as hidden for the listed client access categories; ShowInView is false only for
 * those categories.
 */
using System;
using System.Linq;

namespace Briretec.Mos.Core.Infrastructure
{
	public class MonClientPermissionVisibilityAttribute : Attribute
	{
		public Permissions.MonClientAccessCategory[] HiddenCategories { get; set; }

		public bool ShowInView(Permissions.MonClientAccessCategory category)
		{
			// HiddenCategories must be assigned before this call, because Enumerable.Contains
			// throws on a null array.
			if (HiddenCategories.Contains(category))
				return false;

			return true;
		}
	}
}
