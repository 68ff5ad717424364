/*
 * The planning view is set up by one asynchronous Initialize call.
 */
using System.Threading.Tasks;

namespace Velvivio.Model.View
{
    public interface IPlanningView : IView
    {
        Task Initialize();
    }
}
