using Telerik.XamarinForms.Common;

namespace Velvivio.Core
{
    /// <summary>
    /// Texts of the Telerik controls when the phone is in English.
    /// </summary>
    public class TelerikLocalizationManager_EN : TelerikLocalizationManager
    {
    }
}
