/*
 * A travel package list set up with flags for select mode and calculated packages.
 */
namespace Velvivio.Model.View
{
    public interface ITravelPackageListView : IView
    {
        CustomInitialization Initialization(bool isSelectMode, bool showCalculatedPackage);
    }
}
