/*
 * Matches the customer search settings contract, except that both item handlers return Tasks.
 */
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Settings
{
    public interface IAdvancedSettingsViewModel
    {
        void Initialize();
        Task OnItemSelected(object item);

        Task OnItemChecked(object item);
    }
}
