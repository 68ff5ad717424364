/*
 * The advanced customer search settings view is set up by one parameterless call.
 */
namespace Velvivio.Model.View
{
    public interface IAdvancedCustomerSearchSettingsView : IView
    {
        void Initialize();
    }
}
