/*
 * Read-only record of a closed transaction that holds the aspect, the member it applied to and the
 * transaction result, where only the aspect may be null.
 */
using System;
using System.Reflection;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;
using PostSharp.Aspects;

namespace Briretec.Mos.Core.Aspects
{
    public class MonCloseTransactionArgs
    {
        /// <summary>
        /// A null result or memberInfo throws ArgumentNullException, and result is checked first.
        /// </summary>
        public MonCloseTransactionArgs([CanBeNull] Aspect aspect, [NotNull] MemberInfo memberInfo, [NotNull] MonTransactionResult result)
        {
            Result = result ?? throw new ArgumentNullException(nameof(result));
            Aspect = aspect;
            MemberInfo = memberInfo ?? throw new ArgumentNullException(nameof(memberInfo));
        }

        public Aspect Aspect { get; private set; }
        public MemberInfo MemberInfo { get; private set; }
        public MonTransactionResult Result { get; private set; }
    }
}
