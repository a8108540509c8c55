/*
 * License upload outcome. States may be null only when IsOk is true, so a failed result without
 * states throws ArgumentNullException. Messages may always be null.
 */
using Briretec.Mos.Core.Properties;
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonUploadLicenseResponse : MonActionResponse
	{
		public MonUploadLicenseResponse(bool isOk, [CanBeNull] bool[] states, [CanBeNull] string[] messages)
		{
			if (!isOk && states == null)
				throw new ArgumentNullException(nameof(states));

			IsOk = isOk;
			States = states;
			Messages = messages;
		}

		public bool IsOk { get; private set; }

		[CanBeNull]
		public bool[] States { get; private set; }

		[CanBeNull]
		public string[] Messages { get; private set; }
	}
}
