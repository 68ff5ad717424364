/*
 * The catalogs view takes no arguments and returns a CustomInitialization.
 */
namespace Velvivio.Model.View
{
    public interface ICatalogsView : IView
    {
        CustomInitialization Initialization();
    }
}
