/*
 * Converts between server types and the string keys of a map that AsMap builds once from
 * ServerTypeEnum. An unknown name maps to Prod. A type whose friendly name is not among the keys
 * gets index 0. Types builds a fresh list of the keys on every access.
 */
using Velvivio.Resource;
using Velvivio.Toolkit.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Velvivio.Model.Settings
{
    public static class ServerTypeHelper
    {
        private static readonly IDictionary<string, ServerTypeEnum> ServerTypeMap = EnumExtension.AsMap<ServerTypeEnum>();

        public static ServerTypeEnum ConvertFriendlyNameToEnum(this string friendlyName)
        {
            return ServerTypeMap.TryGetValue(friendlyName, out var result) ? result : ServerTypeEnum.Prod;
        }

        public static int GetIndex(this ServerTypeEnum serverType)
        {
            var index = Types.IndexOf(serverType.GetFriendlyName());
            return index >= 0 ? index : 0;
        }

        public static IList<string> Types => ServerTypeMap.Keys.ToList();
    }
}
