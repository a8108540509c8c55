/*
 * Response carrying runtime info entries. Because the constructor takes params, zero entries
 * become an empty array, and only an explicit null throws.
 */
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonGetRuntimeInfoResponse : MonActionResponse
	{
		public MonGetRuntimeInfoResponse([NotNull] params MonRuntimeInfo[] runtimeInfos)
		{
			RuntimeInfos = runtimeInfos ?? throw new ArgumentNullException(nameof(runtimeInfos));
		}

		public MonRuntimeInfo[] RuntimeInfos { get; private set; }
	}
}
