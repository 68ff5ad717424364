// Stand-in for Xamarin.Essentials Preferences: values kept in a JSON file (preferences.json) in FileSystem.AppDataDirectory.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object Gate = new object();

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        public static bool Get(string key, bool defaultValue)
        {
            lock (Gate)
            {
                return Load().TryGetValue(key, out var value) && value.ValueKind is JsonValueKind.True or JsonValueKind.False
                    ? value.GetBoolean()
                    : defaultValue;
            }
        }

        public static int Get(string key, int defaultValue)
        {
            lock (Gate)
            {
                return Load().TryGetValue(key, out var value) && value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out var number)
                    ? number
                    : defaultValue;
            }
        }

        public static void Set(string key, bool value) => Store(key, JsonSerializer.SerializeToElement(value));

        public static void Set(string key, int value) => Store(key, JsonSerializer.SerializeToElement(value));

        static void Store(string key, JsonElement value)
        {
            lock (Gate)
            {
                var values = Load();
                values[key] = value;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
            }
        }

        static Dictionary<string, JsonElement> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                return new Dictionary<string, JsonElement>();
            }
            return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) ?? new Dictionary<string, JsonElement>();
        }
    }
}
