// Stand-in for Rg.Plugins.Popup PopupPage: a plain ContentPage shown over the current page through PopupNavigation.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}
