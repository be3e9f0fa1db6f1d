using System;
using System.ComponentModel;
using System.Reflection;

namespace Intel.Alrovel.Windows.Core.Extensions
{
    public static class EnumExtension
    {
        /// <summary>
        /// Returns the DescriptionAttribute text of the enum member, falling back to its name.
        /// </summary>
        public static string GetDescription(this Enum e)
        {
            // Combined flag values or undefined numbers have no matching field, so they fall back
            // to ToString.
            FieldInfo field = e.GetType().GetField(e.ToString());
            if (field != null)
            {
                object[] customAttributes = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (customAttributes.Length != 0)
                {
                    return (customAttributes[0] as DescriptionAttribute)?.Description;
                }
            }

            return e.ToString();
        }
    }
}
