// Stand-in for Telerik UI for Xamarin ToolbarItemBase: the base view of a toolbar's items.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    public abstract class ToolbarItemBase : ContentView
    {
    }
}
