/*
 * The advanced settings view is set up by one parameterless Initialize call.
 */
namespace Velvivio.Model.View
{
    public interface IAdvancedSettingsView : IView
    {
        void Initialize();
    }
}
