/*
 * Matches text to an enum member, first by the member name and then by the EnumMember and
 * Description attribute texts of each field. It returns false, with value set to default, when the
 * text is blank or matches nothing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace NORVOLOR.Mustang.Utilities
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Parses an enum value by its name, ignoring case, or by the text its field carries in an
        /// EnumMember or Description attribute.
        /// </summary>
        public static bool TryParseIncludeAttributes<TEnum>(this string text, out TEnum value)
            where TEnum : struct
        {
            value = default(TEnum);
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            text = text.Trim();
            // IsDefined rejects text that TryParse accepts but that no single member names, such
            // as "7" for an enum without a 7; that text then goes on to the attribute search.
            if (Enum.TryParse(text, true, out value) && Enum.IsDefined(typeof(TEnum), value))
            {
                return true;
            }

            foreach (var field in typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var names = field.GetCustomAttributes<EnumMemberAttribute>().Select(a => a.Value)
                    .Concat(field.GetCustomAttributes<DescriptionAttribute>().Select(a => a.Description));
                if (names.Any(n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase)))
                {
                    value = (TEnum)field.GetValue(null);
                    return true;
                }
            }

            // The value is reset because TryParse may have left an undefined number such as 7 in
            // it.
            value = default(TEnum);
            return false;
        }
    }
}
