/*
 * Xamarin.Forms routing effect that resolves to the platform effect exported as
 * Velvivio.ShowHidePasswordEffect.
 */
using Xamarin.Forms;

namespace Velvivio.View.Effects
{
    public class ShowHidePasswordEffect : RoutingEffect
    {
        #region Constructors

        public ShowHidePasswordEffect() : base($"Velvivio.{nameof(ShowHidePasswordEffect)}")
        {
        }
        
        #endregion
    }
}
