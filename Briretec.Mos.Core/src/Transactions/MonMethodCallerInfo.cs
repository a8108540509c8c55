using System;
using System.Linq;
using System.Reflection;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Transactions
{
    /// <summary>
    /// A transaction started by calling a method: the method signature and the arguments, kept in
    /// a form that survives JSON (tracked objects as their paths, numbers with their type).
    /// </summary>
    public sealed class MonMethodCallerInfo : MonCallerInfo
    {
        public MonMethodCallerInfo(MonMethodSignature signature, object[] arguments, string methodAlias)
        {
            Signature = signature ?? throw new ArgumentNullException(nameof(signature));
            Parameters = (arguments ?? Array.Empty<object>()).Select(a => MonCallerValues.ToStored(ConvertParameter(a))).ToArray();
            MethodAlias = methodAlias ?? signature.ToString();
        }

        [JsonConstructor]
        private MonMethodCallerInfo(MonMethodSignature signature, string methodAlias, object[] parameters)
        {
            Signature = signature;
            MethodAlias = methodAlias;
            Parameters = parameters ?? Array.Empty<object>();
        }

        [JsonProperty("signature")]
        public MonMethodSignature Signature { get; private set; }

        [JsonProperty("methodAlias")]
        public string MethodAlias { get; private set; }

        /// <summary>
        /// The arguments in their stored form; a descriptor interceptor may replace them.
        /// </summary>
        [JsonProperty("parameters")]
        public object[] Parameters { get; private set; }

        protected override void CallImpl(IMonTrackingObject subject)
        {
            var method = (MethodInfo)GetMemberInfo(subject);
            var context = ((IMonContextDependent)subject).Context;
            var parameters = method.GetParameters();

            var arguments = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                var value = i < Parameters.Length ? ConvertParameterBack(context, Parameters[i]) : Type.Missing;
                arguments[i] = MonCallerValues.ToType(value, parameters[i].ParameterType);
            }

            method.Invoke(subject, arguments);
        }

        public override MemberInfo GetMemberInfo(object targetObject)
        {
            if (targetObject == null)
                throw new ArgumentNullException(nameof(targetObject));

            if (!MonMethodSignature.TryGetMethod(targetObject.GetType(), Signature, out var method))
                throw new InvalidOperationException(string.Format(Resources.Error_MethodWithSignatureNotFound, Signature));

            return method;
        }

        public override string GetErrorIntro()
        {
            return string.Format(Resources.Error_MonMethodCallerInfo_FailedToExecuteCommand, MethodAlias);
        }

        public override string GetTextDescription()
        {
            return string.Format(Resources.Text_MonMethodCallerInfo_Invoke, MethodAlias);
        }
    }
}
