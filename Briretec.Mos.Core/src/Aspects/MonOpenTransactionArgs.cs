/*
 * Carries the aspect and member that led to opening a transaction to AfterOpenTransactionCallback.
 */
using System;
using System.Reflection;
using Briretec.Mos.Core.Properties;
using PostSharp.Aspects;

namespace Briretec.Mos.Core.Aspects
{
	public class MonOpenTransactionArgs
	{
		public MonOpenTransactionArgs([CanBeNull] Aspect aspect, [NotNull] MemberInfo memberInfo)
		{
			Aspect = aspect;
			// The aspect may be null, but a null member throws ArgumentNullException.
			MemberInfo = memberInfo ?? throw new ArgumentNullException("memberInfo");
		}

		public Aspect Aspect { get; private set; }
		public MemberInfo MemberInfo { get; private set; }
	}
}
