/*
 * A part search view set up with a flag for selection mode.
 */
namespace Velvivio.Model.View
{
    public interface IPartSearchView : IView
    {
        void Initialize(bool isSelectMode);
    }
}
