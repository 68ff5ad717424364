/*
 * A catalog view set up from a catalog and a pre-initialization flag.
 */
using Velvivio.Model.Catalog;
using Velvivio.Model.Part;

namespace Velvivio.Model.View
{
    public interface ICatalogView : IView
    {
        CustomInitialization Initialization(ICatalog catalog,
                                            bool mustBePreInit);
    }
}
