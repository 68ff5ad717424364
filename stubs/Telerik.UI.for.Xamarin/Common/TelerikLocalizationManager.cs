// Stand-in for Telerik UI for Xamarin TelerikLocalizationManager: the replaceable source of the controls' texts.
namespace Telerik.XamarinForms.Common
{
    public class TelerikLocalizationManager
    {
        private static TelerikLocalizationManager _manager = new TelerikLocalizationManager();

        /// <summary>The manager the controls ask for their texts; an app sets its own subclass.</summary>
        public static TelerikLocalizationManager Manager
        {
            get => _manager;
            set => _manager = value ?? new TelerikLocalizationManager();
        }

        /// <summary>The text for a key; the base manager has no translations and gives the key back.</summary>
        public virtual string GetString(string key)
        {
            return key;
        }
    }
}
