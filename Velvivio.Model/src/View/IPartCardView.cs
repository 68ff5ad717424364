/*
 * A part card view set up from the part it shows.
 */
using Velvivio.Model.Part;

namespace Velvivio.Model.View
{
    public interface IPartCardView : IView
    {
        CustomInitialization Initialization(IPart part);
    }
}
