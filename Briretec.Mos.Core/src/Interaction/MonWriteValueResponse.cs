/*
 * Response holding write results; construction throws ArgumentException whenever
 * MonCollectionUtils.IsEmpty reports the results as empty.
 */
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonWriteValueResponse : MonActionResponse
	{
		public MonWriteValueResponse(MonWriteValueResult[] results)
		{
			if (MonCollectionUtils.IsEmpty(results))
				throw new ArgumentException(Resources.Error_Common_InvalidArrayLength);

			Results = results;
		}

		public MonWriteValueResult[] Results { get; private set; }
	}
}
