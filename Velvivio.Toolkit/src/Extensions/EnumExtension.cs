/*
 * Maps enum values to display text and back. A value's display name is the string its field's
 * LocalizedAttribute gives through ToString, looked up in AppResources; when either is missing,
 * the value's own name is used. AsMap builds a dictionary from those names to the values.
 * GetAttributeValue finds the attribute by reflecting on the field whose name matches the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Velvivio.Toolkit.Attributes;
using Velvivio.Resource;

namespace Velvivio.Toolkit.Extensions
{
    public static class EnumExtension
    {
        /// <summary>
        /// Returns display name to value for every value not excluded. A value is dropped when
        /// fnIsFiltered returns true, and a null filter keeps them all. Two values with the same
        /// display name throw AggregateException instead of overwriting each other.
        /// </summary>
        public static IDictionary<string, T> AsMap<T>(Func<T, bool> fnIsFiltered = null) where T : struct
        {
            var maps = new Dictionary<string, T>();
            var type = typeof(T);

            foreach (var value in System.Enum.GetValues(type))
            {
                var enumType = (T)System.Enum.Parse(type, value.ToString());

                if (fnIsFiltered == null || !fnIsFiltered.Invoke(enumType))
                {
                    var keyValue = enumType.GetFriendlyName();

                    if (maps.ContainsKey(keyValue))
                    {
                        throw new AggregateException($"The friendly name {keyValue} for enum {type} already exist like key");
                    }

                    maps.Add(keyValue, enumType);
                }
            }

            return maps;
        }

        public static string GetFriendlyName<T>(this T enumType) where T : struct
        {
            // An empty result means there is no attribute or no text, so the plain enum name is
            // returned; a key with no resource entry falls back to the same name.
            var ressourceName = enumType.GetAttributeValue<T, LocalizedAttribute>();

            if (ressourceName.IsNullOrEmpty())
            {
                return enumType.ToString();
            }

            var message = AppResources.ResourceManager.GetString(ressourceName);

            return message.IsNullOrEmpty() ? enumType.ToString() : message;
        }

        /// <summary>
        /// Compares with Equals on the values, so an empty list gives false.
        /// </summary>
        public static bool OneOf<T>(this T value, params T[] values) where T : struct
        {
            return values.Any(v => v.Equals(value));
        }

        private static string GetAttributeValue<TEnum, TAttr>(this TEnum enumType)
        where TEnum : struct
        where TAttr : Attribute
        {
            // GetRuntimeField looks up the field named after the value. A combined flags value or
            // an undefined number has no such field, so the chain yields null and an empty string
            // is returned.
            TAttr attr = enumType.GetType().GetRuntimeField(enumType.ToString())?.GetCustomAttribute<TAttr>();

            return attr?.ToString() is string value && !value.IsNullOrEmpty()
                ? value
                : string.Empty;
        }
    }
}
