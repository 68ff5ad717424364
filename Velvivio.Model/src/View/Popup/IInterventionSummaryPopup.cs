/*
 * A summary popup whose setup from an intervention is asynchronous.
 */
using Velvivio.Model.Intervention;
using System.Threading.Tasks;

namespace Velvivio.Model.View.Popup
{
    public interface IInterventionSummaryPopup : IPopup
    {
        Task Initialize(IIntervention intervention);
    }
}
