/*
 * Declares settings list members whose two item handlers take untyped objects and run
 * synchronously.
 */
namespace Velvivio.ViewModel.Settings
{
    public interface IAdvancedCustomerSearchSettingsViewModel
    {
        void Initialize();
        void OnItemSelected(object item);

        void OnItemChecked(object item);
    }
}
