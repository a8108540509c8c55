/*
 * Request naming the objects whose runtime info is wanted. Because the parameter is params, a call
 * with no arguments yields an empty array; only an explicit null throws.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonGetRuntimeInfoRequest : MonActionRequest
	{
		public MonGetRuntimeInfoRequest([NotNull] params MonObjectStamp[] requestedObjects)
		{
			RequestedObjects = requestedObjects ?? throw new ArgumentNullException(nameof(requestedObjects));
		}

		public MonObjectStamp[] RequestedObjects { get; private set; }
	}
}
