/*
 * Long-action request carrying transaction descriptors; a null array throws ArgumentNullException,
 * while an empty one is accepted.
 */
using Briretec.Mos.Core.Transactions;
using System;

namespace Briretec.Mos.Core.Interaction
{
	public class MonUpdateDataRequest : MonLongActionRequest
	{
		public MonUpdateDataRequest(MonTransactionDescriptor[] descriptors)
		{
			Descriptors = descriptors ?? throw new ArgumentNullException(nameof(descriptors));
		}

		public MonTransactionDescriptor[] Descriptors { get; }
	}
}
