/*
 * Small type and membership checks. IsNot is true for null, As converts through Convert.ChangeType
 * so the value must be convertible to TResult, and IsIn uses default equality.
 */
using System;
using System.Linq;

namespace Velvivio.Toolkit.Extensions
{
    public static class ObjectExtension
    {
        public static bool IsNot<T>(this object obj) => !(obj is T);

        public static TResult As<T, TResult>(this T value) => (TResult)Convert.ChangeType(value, typeof(TResult));

        public static bool IsIn<T>(this T value, params T[] values) => values.Contains(value);
    }
}
