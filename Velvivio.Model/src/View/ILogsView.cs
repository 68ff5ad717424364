/*
 * The logs view is set up by one parameterless Initialize call.
 */
namespace Velvivio.Model.View
{
    public interface ILogsView : IView
    {
        void Initialize();
    }
}
