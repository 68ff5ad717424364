// Stand-in for Syncfusion's RichTextEditorResourceManager: the resource manager the app may set to translate the editor's toolbar.
using System.Resources;

namespace Syncfusion.XForms.RichTextEditor
{
    public static class RichTextEditorResourceManager
    {
        /// <summary>
        /// Resources looked up by toolbar key; null keeps the English defaults.
        /// </summary>
        public static ResourceManager Manager { get; set; }

        /// <summary>
        /// The resource for the key, or the fallback when there is no manager, no resource file or
        /// no such key.
        /// </summary>
        internal static string GetString(string key, string fallback)
        {
            try
            {
                return Manager?.GetString(key) ?? fallback;
            }
            catch (MissingManifestResourceException)
            {
                return fallback;
            }
        }
    }
}
