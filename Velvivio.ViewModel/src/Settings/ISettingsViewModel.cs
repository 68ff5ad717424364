/*
 * Declares settings initialization and awaitable navigation to a menu passed as an object.
 */
using System.Threading.Tasks;

namespace Velvivio.ViewModel.Settings
{
    public interface ISettingsViewModel
    {
        void Initialize();
        Task NavigateToMenuSelected(object menu);
    }
}
