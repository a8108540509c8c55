/*
 * Captures a manager's ID and, in Deep mode, the prototypes of its child items. The snapshot
 * cannot be recreated, filled, compared or cloned; those members throw NotSupportedException.
 * GetOriginalId returns the captured ID.
 */
namespace Briretec.Mos.Core.ObjectModel
{
	using System;
	using System.Linq;

	using Briretec.Mos.Core.Runtime;

	public class MonManagerPrototype<TManager> : IMonObjectPrototypeInternal
		where TManager : IMonManager
	{
		private readonly MonIdBase _id;

		internal MonManagerPrototype(TManager manager, MonPrototypeMode mode)
		{
			_id = manager.GetId();
			if (mode == MonPrototypeMode.Deep)
			{
				// Each child's prototype is itself requested with MonPrototypeSettings.Deep.
				ChildPrototypes = manager.GetChildItems()
					.Select(child => child.GetPrototype(MonPrototypeSettings.Deep))
					.ToArray();
				// ChildPrototypes ends up null rather than an empty array when Deep mode finds no
				// children, and also in any other mode.
				if (ChildPrototypes.Any())
					return;
			}
			ChildPrototypes = null;
		}

		public MonIdBase GetOriginalId()
		{
			return _id;
		}

		#region IMonObjectPrototypeInternal Members
		IMonTrackingObject IMonObjectPrototypeInternal.Recreate(IMonTrackingObject owner, MonIdBase newId, MonInstanceOptions options)
		{
			throw new NotSupportedException();
		}

		void IMonObjectPrototypeInternal.FillObject(IMonTrackingObject subject, MonInstanceOptions options)
		{
			throw new NotSupportedException();
		}
		#endregion  IMonObjectPrototypeInternal Members

		#region IMonObjectPrototype Members
		public bool Equals(IMonObjectPrototype other)
		{
			throw new NotSupportedException();
		}

		public IMonObjectPrototype[] ChildPrototypes { get; private set; }

		#endregion  IMonObjectPrototype Members

		#region ICloneable Members
		public object Clone()
		{
			throw new NotSupportedException();
		}
		#endregion  ICloneable Members
	}
}
