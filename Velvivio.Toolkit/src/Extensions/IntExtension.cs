/*
 * Membership tests for an int in a list: IsEquals is true if any element matches and IsNotEquals
 * if none does, so an empty list gives false and true respectively.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velvivio.Toolkit.Extensions
{
    public static class IntExtension
    {
        public static bool IsEquals(this int value, IEnumerable<int> list) => list.Any(element => element == value);

        public static bool IsNotEquals(this int value, IEnumerable<int> list) => list.All(element => element != value);
    }
}
