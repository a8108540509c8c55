/*
 * Turns enum values into display text for strings. It finds the enum field named by the value and
 * returns its MonDisplayNameAttribute name, or the plain value name when the attribute is missing
 * or empty. Other target types go to EnumConverter.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Core.TypeConverters
{
    /// <summary>
    /// Описание перечислительного типа конвертера.
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof (string))
            {
                if (value != null)
                {
                    // A value with no field of that name, such as an undefined number or a
                    // combined flags value, makes GetField return null, so the result is an empty
                    // string.
                    var fieldInfo = value.GetType().GetField(value.ToString());

                    if (fieldInfo != null)
                    {
                        var objArray = (MonDisplayNameAttribute[]) fieldInfo.GetCustomAttributes(typeof (MonDisplayNameAttribute), false);

                        if (objArray.Length == 0 || string.IsNullOrEmpty(objArray[0].Name))
                        {
                            return value.ToString();
                        }

                        return objArray[0].Name;
                    }
                }

                // Reached for a null value or an unmatched field, giving empty text rather than
                // the raw value.
                return string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
