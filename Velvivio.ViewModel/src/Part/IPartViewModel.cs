/*
 * Declares a view model that exposes its part read-only.
 */
using Velvivio.Model.Part;

namespace Velvivio.ViewModel.Part
{
    public interface IPartViewModel
    {
        IPart Part { get; }
    }
}
