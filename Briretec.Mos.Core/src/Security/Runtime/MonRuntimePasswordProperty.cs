/*
 * Runtime "Password" property of a runtime user that never reveals the stored value: every read
 * converts to the fixed text "(Secret)", and every write is passed as text to the design-time
 * user's SetPassword. The property is writable and needs a commit.
 */
using System;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Security.Runtime
{
    public sealed class MonRuntimePasswordProperty : MonRuntimeDesignProperty
    {
        private readonly MonRuntimeUser _runtimeUser;

        public const string PASSWORD_ACTUAL_VALUE = "(Secret)";

        public const string PASSWORD_PROPERTY_NAME = "Password";

        public MonRuntimePasswordProperty(MonRuntimeUser runtimeUser) : base(runtimeUser)
        {
            _runtimeUser = runtimeUser;
        }

        /// <summary>
        /// The source value is ignored, so clients only ever see the placeholder.
        /// </summary>
        protected sealed override object ConvertTo(object sourceValue)
        {
            return PASSWORD_ACTUAL_VALUE;
        }

        /// <summary>
        /// Values coming back are passed through unchanged.
        /// </summary>
        protected sealed override object ConvertBack(object actualValue)
        {
            return actualValue;
        }

        /// <summary>
        /// The value goes to the user object through ToString, and the write is always reported as
        /// Good.
        /// </summary>
        protected override MonRuntimeValueStatus SetValueCore(object value)
        {
            _runtimeUser.KnownCreator.SetPassword(value.ToString());
            return MonValueStatus.Good;
        }

        public override string Name => PASSWORD_PROPERTY_NAME;

        public override bool IsReadOnly => false;

        public override Type ObjectType => typeof(string);

        public override bool CommitIsRequired => true;
    }
}
