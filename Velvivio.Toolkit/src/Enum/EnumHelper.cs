/*
 * Wraps a name-to-value map of TEnum from EnumExtension.AsMap, optionally filtered, so the names
 * can fill a picker and a chosen index can be mapped back. ToList and ConvertIndexToEnum both
 * enumerate the same unchanged dictionary, so the same position refers to the same entry in both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Toolkit.Enum
{
    public class EnumHelper<TEnum> where TEnum: struct
    {
        private readonly IDictionary<string, TEnum> _enumMap;

        public EnumHelper(Func<TEnum, bool>? fnFilter = null)
        {
            _enumMap = EnumExtension.AsMap(fnFilter);
        }

        public IList<string> ToList()
        {
            return _enumMap.Keys.ToList();
        }

        public TEnum ConvertIndexToEnum(int index)
        {
            // With three entries, valid indexes are 0 to 2. An index of -1 or 3 returns
            // default(TEnum), which cannot be told apart from a real entry whose value is zero.
            if (index < 0 || index > _enumMap.Count - 1)
                return default;

            KeyValuePair<string, TEnum> entry = _enumMap.ElementAt(index);
            // Looks the key up again, which gives the same value as entry.Value.
            return ConvertFriendlyNameToEnum(entry.Key);
        }

        private TEnum ConvertFriendlyNameToEnum(string friendlyName)
        {
            if (friendlyName.IsNullOrEmpty())
                return default;

            if (!_enumMap.TryGetValue(friendlyName, out TEnum result))
                return default;

            return result;
        }
    }
}
