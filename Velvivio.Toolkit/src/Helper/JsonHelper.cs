using System;
using Newtonsoft.Json;

namespace Velvivio.Toolkit.Helper
{
    public static class JsonHelper
    {
        /// <summary>
        /// True and result set when the text deserializes; false with result untouched when it is
        /// empty, "null", not valid JSON, or does not fit T.
        /// </summary>
        public static bool TryDeserializeObject<T>(string json, ref T result)
        {
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }

            try
            {
                var value = JsonConvert.DeserializeObject<T>(json);

                if (value == null)
                {
                    return false;
                }

                result = value;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
