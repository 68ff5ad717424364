/*
 * Declares initialization from a part that returns a CustomInitialization.
 */
using Velvivio.Model.Part;
using Velvivio.Model.View;

namespace Velvivio.ViewModel.Part
{
    public interface IPartCardViewModel
    {
        CustomInitialization Initialization(IPart part);
    }
}
