/*
 * When an X.509 bundle is being assigned to a property, replaces it with a public bundle built
 * from its certificate alone.
 */
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Security
{
    public sealed class MonX509BundleHidePrivateKeyInterceptor : MonDescriptorInterceptor
    {
        public sealed override void Update(MonTransactionDescriptor srcDescriptor)
        {
            var callerInfo = (MonPropertyCallerInfo) srcDescriptor.CallerInfo;

            if (callerInfo.NewValue is MonX509Bundle bundle)
            {
                callerInfo.NewValue = MonX509Bundle.CreatePublic(bundle.Certificate);
            }
        }
    }
}
