// Stand-in for Plugin.Iconize: a registry of icon font modules (key to character) that the host fills with Iconize.With.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.Iconize
{
    public interface IIcon
    {
        string Key { get; }

        char Character { get; }
    }

    public interface IIconModule
    {
        string FontName { get; }

        string FontPath { get; }

        IIcon GetIcon(string key);
    }

    public class Icon : IIcon
    {
        public Icon(string key, char character)
        {
            Key = key;
            Character = character;
        }

        public string Key { get; }

        public char Character { get; }
    }

    /// <summary>An icon font: its family name, its file and the character of each icon key.</summary>
    public class IconModule : IIconModule
    {
        readonly Dictionary<string, IIcon> _icons;

        public IconModule(string fontName, string fontPath, IEnumerable<IIcon> icons)
        {
            FontName = fontName;
            FontPath = fontPath;
            _icons = icons.ToDictionary(icon => icon.Key, StringComparer.Ordinal);
        }

        public string FontName { get; }

        public string FontPath { get; }

        public IIcon GetIcon(string key) => key != null && _icons.TryGetValue(key, out var icon) ? icon : null;
    }

    public static class Iconize
    {
        static readonly List<IIconModule> Modules = new List<IIconModule>();

        /// <summary>Registers a module; the first registered module that knows a key wins.</summary>
        public static void With(IIconModule module)
        {
            lock (Modules)
            {
                Modules.Add(module ?? throw new ArgumentNullException(nameof(module)));
            }
        }

        /// <summary>Null when no registered module knows the key.</summary>
        public static IIcon FindIconForKey(string iconKey)
        {
            lock (Modules)
            {
                return Modules.Select(module => module.GetIcon(iconKey)).FirstOrDefault(icon => icon != null);
            }
        }

        /// <summary>Null when the icon belongs to no registered module.</summary>
        public static IIconModule FindModuleOf(IIcon icon)
        {
            lock (Modules)
            {
                return icon == null ? null : Modules.FirstOrDefault(module => module.GetIcon(icon.Key) == icon);
            }
        }
    }
}
