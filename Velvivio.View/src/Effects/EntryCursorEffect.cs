/*
 * Xamarin.Forms routing effect that resolves to the platform effect exported as
 * Velvivio.EntryCursorEffect.
 */
using Xamarin.Forms;

namespace Velvivio.View.Effects
{
    public class EntryCursorEffect : RoutingEffect
    {
        #region Constructors

        public EntryCursorEffect() : base($"Velvivio.{nameof(EntryCursorEffect)}")
        {
        }
        
        #endregion
    }
}
