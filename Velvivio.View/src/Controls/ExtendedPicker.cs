using Xamarin.Forms;

namespace Velvivio.View.Controls
{
    /// <summary>
    /// A picker whose platform renderer applies its horizontal text alignment.
    /// </summary>
    public class ExtendedPicker : Picker
    {
    }
}
