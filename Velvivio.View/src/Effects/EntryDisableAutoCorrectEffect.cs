/*
 * Routing effect whose id, Velvivio.EntryDisableAutoCorrect, has no Effect suffix, so the platform
 * export must use that exact id.
 */
using Xamarin.Forms;

namespace Velvivio.View.Effects
{
    public class EntryDisableAutoCorrectEffect : RoutingEffect
    {
        #region Constructors
        
        public EntryDisableAutoCorrectEffect() : base("Velvivio.EntryDisableAutoCorrect")
        {
        }
        
        #endregion
    }
}
