/*
 * An intervention detail popup set up from one intervention.
 */
using Velvivio.Model.Intervention;

namespace Velvivio.Model.View.Popup
{
    public interface IInterventionDetailPopup : IPopup
    {
        void Initialize(IIntervention intervention);
    }
}
