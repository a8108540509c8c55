/*
 * Defines the values a task delegate receives: proxy, user, request, an arbitrary parameter, a
 * hint and a progress reporter. MonTaskRunParameters stores them itself.
 * MonBackgroundTaskRunParameters forwards every property to its MonBackgroundTask, so setting Hint
 * or Reporter inside a running delegate changes what the task's status entry exposes.
 */
using System;

using Briretec.Mos.Core;
using Briretec.Mos.Core.Interaction;
using Briretec.Mos.Core.Security.Runtime;

namespace Briretec.Mos.Server.Services
{
    /// <summary>
    /// Only Hint and Reporter are settable; the other members are read-only to the delegate.
    /// </summary>
    public abstract class MonTaskRunParametersBase
    {
        public abstract string Hint { get; set; }
        public abstract object Parameter { get; }
        public abstract IMonServerProxy Proxy { get; }
        public abstract MonProgressReporter Reporter { get; set; }
        public abstract MonRuntimeUser User { get; }
        public abstract MonActionRequest Request { get; }
    }

    public class MonTaskRunParameters : MonTaskRunParametersBase
    {
        #region Constructors

        /// <summary>
        /// Proxy and user are required, while request and parameter may be left null.
        /// </summary>
        public MonTaskRunParameters
        (
            IMonServerProxy proxy,
            MonRuntimeUser user,
            MonActionRequest request = null,
            object parameter = null
        )
        {
            Proxy = proxy ?? throw new ArgumentNullException(nameof(proxy));
            User = user ?? throw new ArgumentNullException(nameof(user));

            Request = request;
            Parameter = parameter;
        }

        #endregion

        #region Properties

        public override string Hint { get; set; }

        /// <summary>
        /// Некоторое содержимое, передаваемое в задачу
        /// </summary>
        public override object Parameter { get; }

        public override IMonServerProxy Proxy { get; }

        public override MonRuntimeUser User { get; }

        public override MonActionRequest Request { get; }

        public override MonProgressReporter Reporter { get; set; }

        #endregion
    }

    public class MonBackgroundTaskRunParameters : MonTaskRunParametersBase
    {
        /// <summary>
        /// Holds no values of its own: every property reads or writes this task.
        /// </summary>
        private readonly MonBackgroundTask  _origin;
        
        #region Constructors

        /// <summary>
        /// origin must not be null, since every property dereferences it.
        /// </summary>
        public MonBackgroundTaskRunParameters(MonBackgroundTask origin)
        {
            _origin = origin ?? throw new ArgumentNullException(nameof(origin));
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Подсказка, необходима для того, чтобы более корректно формировать строку состояния 
        /// </summary>
        public override string Hint
        {
            get => _origin.Hint;
            // Writes through to the task, so a hint set here appears on the task's status entry in
            // the queue dictionary.
            set => _origin.Hint = value;
        }

        /// <summary>
        /// Некоторое содержимое, передаваемое в задачу
        /// </summary>
        public override object Parameter => _origin.Parameter;

        public override IMonServerProxy Proxy => _origin.Proxy;

        public override MonProgressReporter Reporter
        {
            get => _origin.Reporter;
            set => _origin.Reporter = value;
        }

        public override MonRuntimeUser User => _origin.User;

        public override MonActionRequest Request => _origin.Request;

        #endregion
    }
}
