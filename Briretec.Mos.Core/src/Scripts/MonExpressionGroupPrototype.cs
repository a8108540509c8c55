/*
 * Captures an expression group as a prototype that can be stored as JSON and later rebuilt under a
 * new ID. To rebuild, it asks the new owner to create the group, so a parent group or the script
 * manager makes the object.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using NodaTime;

// ReSharper disable once CheckNamespace

namespace Briretec.Mos.Core.Scripts
{
	public sealed class MonExpressionGroupPrototype : MonObjectPrototype<IMonExpressionGroup, MonExpressionGroup, MonTextId>
	{
		internal MonExpressionGroupPrototype([NotNull] MonExpressionGroup original, [NotNull] MonPrototypeSettings settings)
			: base(original, settings)
		{
		}

		[JsonConstructor]
		private MonExpressionGroupPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
			: base(originalId, childPrototypes, settings)
		{
		}

		protected override MonExpressionGroup CreateObject(IMonExpressionGroup owner, MonTextId newId, MonInstanceOptions options)
		{
			// The owner's runtime type decides which factory builds the group. Any other owner
			// type throws ArgumentException, whose message is just the parameter name.
			switch (owner)
			{
				case MonExpressionGroup group:
					return group.CreateGroupInternal(newId, options);

				case MonScriptManager manager:
					return manager.CreateGroupInternal(newId, options);

				default:
					throw new ArgumentException(nameof(owner));
			}
		}
	}
}
