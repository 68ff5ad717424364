using Telerik.XamarinForms.Common;

namespace Velvivio.Core
{
    /// <summary>
    /// Texts of the Telerik controls when the phone is in French.
    /// </summary>
    public class TelerikLocalizationManager_FR : TelerikLocalizationManager
    {
    }
}
