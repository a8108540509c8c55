using System;
using System.Linq;
using System.Reflection;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;
using PostSharp.Aspects;

namespace Briretec.Mos.Core.Transactions
{
    /// <summary>
    /// A transaction started by setting a property: the property name and the new value, kept in
    /// a form that survives JSON (tracked objects as their paths, numbers with their type).
    /// </summary>
    public sealed class MonPropertyCallerInfo : MonCallerInfo
    {
        [JsonConstructor]
        public MonPropertyCallerInfo(string propertyName, object newValue, string displayName)
        {
            PropertyName = propertyName ?? throw new ArgumentNullException(nameof(propertyName));
            NewValue = MonCallerValues.ToStored(ConvertParameter(newValue));
            DisplayName = displayName ?? propertyName;
        }

        /// <summary>
        /// Sets a property of subject as the replay of a property update does, so that a
        /// [MonCallerAccess] method's change of a kept object is recorded in the open transaction.
        /// </summary>
        public static void Set(IMonTrackingObject subject, string propertyName, object value)
        {
            new MonPropertyCallerInfo(propertyName, value, propertyName).Call(subject);
        }

        [JsonProperty("propertyName")]
        public string PropertyName { get; private set; }

        /// <summary>
        /// The new value in its stored form; a descriptor interceptor may replace it.
        /// </summary>
        [JsonProperty("newValue")]
        public object NewValue { get; set; }

        [JsonProperty("displayName")]
        public string DisplayName { get; private set; }

        protected override void CallImpl(IMonTrackingObject subject)
        {
            var property = (PropertyInfo)GetMemberInfo(subject);
            var value = ConvertParameterBack(((IMonContextDependent)subject).Context, NewValue);
            value = MonCallerValues.ToType(value, property.PropertyType);

            // Nothing weaves the setter, so the set runs the advices woven around it: an unchanged
            // value is not set (MonPropertyAspectAttribute), a new one that the property's rules
            // refuse throws MonValidationException before anything is recorded
            // (MonSetterValidationAspectAttribute), and a good one is set and recorded in the open
            // transaction, with the object's new state (MonFieldAspectAttribute).
            if (Equals(property.GetValue(subject), value))
                return;

            var binding = new MonPropertyLocationBinding(property);
            var fieldAspect = new MonFieldAspectAttribute();
            fieldAspect.RuntimeInitialize(binding.LocationInfo);
            MonSetterValidationInvoker.Set(subject, property.GetSetMethod(true), value,
                () => fieldAspect.OnSetValue(new LocationInterceptionArgs(subject, binding, value)));
        }

        public override MemberInfo GetMemberInfo(object targetObject)
        {
            if (targetObject == null)
                throw new ArgumentNullException(nameof(targetObject));

            // The most derived declaration wins when a property is hidden by a derived class.
            for (var type = targetObject.GetType(); type != null; type = type.BaseType)
            {
                var property = type
                    .GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(p => p.Name == PropertyName);

                if (property != null)
                    return property;
            }

            throw new MissingMemberException(targetObject.GetType().FullName, PropertyName);
        }

        public override string GetErrorIntro()
        {
            return string.Format(Resources.Error_MonPropertyCallerInfo_FailedToChangeTo, DisplayName, MonCallerValues.ToText(NewValue));
        }

        public override string GetTextDescription()
        {
            return string.Format(Resources.Text_MonPropertyCallerInfo_GetTextDescription_ModifyTo, DisplayName, MonCallerValues.ToText(NewValue));
        }
    }
}
