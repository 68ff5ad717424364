/*
 * An activity view whose setup takes no arguments and returns a CustomInitialization.
 */
using Velvivio.Model.Activity;

namespace Velvivio.Model.View
{
    public interface IActivityView : IView
    {
        CustomInitialization Initialization();
    }
}
