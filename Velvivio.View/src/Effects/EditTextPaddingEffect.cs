/*
 * Xamarin.Forms routing effect that resolves to the platform effect exported as
 * Velvivio.EditTextPaddingEffect.
 */
using Xamarin.Forms;

namespace Velvivio.View.Effects
{
    public class EditTextPaddingEffect : RoutingEffect
    {
        #region Constructors

        public EditTextPaddingEffect() : base($"Velvivio.{nameof(EditTextPaddingEffect)}")
        {
        }
        
        #endregion
    }
}
