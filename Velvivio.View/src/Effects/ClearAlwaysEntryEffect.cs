/*
 * Xamarin.Forms routing effect that resolves to the platform effect exported as
 * Velvivio.ClearAlwaysEntryEffect.
 */
using Xamarin.Forms;

namespace Velvivio.View.Effects
{
    public class ClearAlwaysEntryEffect : RoutingEffect
    {
        #region Constructors

        public ClearAlwaysEntryEffect() : base($"Velvivio.{nameof(ClearAlwaysEntryEffect)}")
        {
        }
        
        #endregion
    }
}
